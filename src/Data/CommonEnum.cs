namespace MAWorks.Data
{
    /// <summary>
    /// ウィンドウ状態
    /// </summary>
    public enum WindowStatus
    {
        /// <summary>
        /// 最大化
        /// </summary>
        Max = 0,
        /// <summary>
        /// 標準
        /// </summary>
        Normal = 1,
    }


    /// <summary>
    /// 動作モード
    /// </summary>
    public enum PassiveModes
    {
        /// <summary>
        /// 非パッシブモード
        /// </summary>
        UnPassive = 0x00,
        /// <summary>
        /// フルパッシブ
        /// </summary>
        FullPassive = 0x01,
    }


    /// <summary>
    /// 通信プロトコル
    /// </summary>
    public enum ProtocolTypes
    {
        /// <summary>
        /// 未設定(未パブリック)
        /// </summary>
        NON = 0x00,
        /// <summary>
        /// MEMOEX
        /// </summary>
        MemoEx = 0x01,
        /// <summary>
        /// MC
        /// </summary>
        MelA1E = 0x02,
        /// <summary>
        /// MODBUS TCP
        /// </summary>
        ModTCP = 0x03,
        /// <summary>
        /// OMRON(SCU) FINS
        /// </summary>
        OmrFINS = 0x04,
        /// <summary>
        /// MC 3E
        /// </summary>
        MelQnA3E = 0x05,
    }


    /// <summary>
    /// 接続プロトコル
    /// </summary>
    public enum ConnectionTypes
    {
        /// <summary>
        /// 無接続
        /// </summary>
        NON = 0x00,
        /// <summary>
        /// TCP通信
        /// </summary>
        TCP = 0x01,
        /// <summary>
        /// UDP通信
        /// </summary>
        UDP = 0x02,
    }


    /// <summary>
    /// 通信コードタイプ
    /// </summary>
    public enum Codes
    {
        /// <summary>
        /// 無し(未パブリック)
        /// </summary>
        NON = 0x00,
        /// <summary>
        /// ASCIIコード
        /// </summary>
        ASCII = 0x01,
        /// <summary>
        /// バイナリコード
        /// </summary>
        BIN = 0x02,
    }


    /// <summary>
    /// OT設定
    /// </summary>
    public enum OTSettings
    {
        /// <summary>
        /// 来ない種類のもの
        /// </summary>
        Unknown = 0x00,
        /// <summary>
        /// デフォルト
        /// </summary>
        Default = 0x0001,
        /// <summary>
        /// 設定無効
        /// </summary>
        Disable = 0x0002,
    }


    /// <summary>
    /// オーバーライド(パーセント表示)
    /// </summary>
    public enum OverRides
    {
        /// <summary>
        /// 100%
        /// </summary>
        Percent_100 = 0,
        /// <summary>
        /// 50%
        /// </summary>
        Percent_50 = 1,
        /// <summary>
        /// 25%
        /// </summary>
        Percent_25 = 2,
    }


    /// <summary>
    /// モータタイプ
    /// </summary>
    public enum MotorTypes
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown,
        /// <summary>
        /// 回転モータ
        /// </summary>
        Rotary,
        /// <summary>
        /// リニアモータ
        /// </summary>
        Linear,
    }


    /// <summary>
    /// 指令単位
    /// </summary>
    public enum CommandUnits
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown,
        /// <summary>
        /// mm
        /// </summary>
        mm,
        /// <summary>
        /// 度
        /// </summary>
        degree,
        /// <summary>
        /// 回転
        /// </summary>
        round,
    }


    /// <summary>
    /// 加速度単位
    /// </summary>
    public enum AccelerationUnits
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown,
        /// <summary>
        /// sec
        /// </summary>
        sec,
        /// <summary>
        /// 指令単位/sec2
        /// </summary>
        CommandUnit_per_secX2,
    }


    /// <summary>
    /// 時間スケール
    /// </summary>
    public enum TimeScales
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown,
        /// <summary>
        /// 10ms
        /// </summary>
        ms_10,
        /// <summary>
        /// 100ms
        /// </summary>
        ms_100,
        /// <summary>
        /// 1sec
        /// </summary>
        sec_1,
    }


    /// <summary>
    /// ユニットタイプ
    /// </summary>
    public enum UnitTypes
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown,
        /// <summary>
        /// サーボユニット
        /// </summary>
        ServoUnit,
        /// <summary>
        /// 入力ユニット
        /// </summary>
        InputUnit,
        /// <summary>
        /// 出力ユニット
        /// </summary>
        OutputUnit,
    }


    /// <summary>
    /// 反復タイプ
    /// </summary>
    public enum ChartRepeatTypes
    {
        /// <summary>
        /// 永久繰り返し
        /// </summary>
        Forever,
        /// <summary>
        /// 指定回数繰り返し
        /// </summary>
        Count,
    }


    /// <summary>
    /// 直列ケーブル接続タイプ
    /// </summary>
    public enum DirectIOLinkType
    {
        /// <summary>
        /// 定義無し
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Aタイプ(同一モジュール制御タイプ)
        /// </summary>
        AType = 1,
        /// <summary>
        /// Bタイプ(別モジュール制御タイプ)
        /// </summary>
        BType = 2,
    }

    /// <summary>
    /// 信号種別
    /// </summary>
    public enum SignalTypes
    {
        /// <summary>
        /// 定義なし
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// システム信号
        /// </summary>
        System = 1,
        /// <summary>
        /// チャート信号
        /// </summary>
        Chart = 2,
    }

    /// <summary>
    /// 編集モード
    /// </summary>
    public enum EditModes
    {
        /// <summary>
        /// 標準
        /// </summary>
        Standard = 0,
        /// <summary>
        /// プロ
        /// </summary>
        Professional = 1,
    }
}
