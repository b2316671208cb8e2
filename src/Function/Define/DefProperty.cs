using MAWorks.Function.Define;
using MAWorks.Data;

namespace MAWorks.Function.Define
{
    /// <summary>
    /// チャート初期表示設定情報
    /// </summary>
    public struct ChartConfigInfo
    {
        /// <summary>
        /// メモリの単位
        /// </summary>
        public TimeScales TimeScale;

        /// <summary>
        /// 何倍で表示するか
        /// </summary>
        public decimal ViewScale;

        /// <summary>
        /// スクロール位置 sec(シーケンスタブ左端の指令の時間を指定する)
        /// </summary>
        public decimal ViewStartTime;
    }


    /// <summary>
    /// 最小値最大値情報
    /// </summary>
    public struct MinMaxInfo
    {
        public decimal Min;
        public decimal Max;
    }


    /// <summary>
    /// マスタ問い合わせID
    /// </summary>
    public enum MasterQueryId
    {
        /// <summary>
        /// サポートコントローラ情報問い合わせ
        /// </summary>
        SupprtController,

        /// <summary>
        /// コントローラ情報
        /// </summary>
        Controller,

        /// <summary>
        /// IOモジュール情報検索要求
        /// </summary>
        IOModule,

        /// <summary>
        /// システム信号情報検索要求
        /// </summary>
        SystemSignal,

        /// <summary>
        /// シグマサーボ信号情報検索要求
        /// </summary>
        ServoSignal,

        /// <summary>
        /// サーボユニットデフォルト情報
        /// </summary>
        ServoUnitDefault,

        /// <summary>
        /// サーボユニットチューニングレス情報
        /// </summary>
        ServoUnitMotorManualDefault,

        /// <summary>
        /// 入力ユニットデフォルト情報
        /// </summary>
        InputUnitDefault,

        /// <summary>
        /// 出力ユニットデフォルト情報
        /// </summary>
        OutputUnitDefault,
    }


    /// <summary>
    /// ステータス
    /// </summary>
    public enum StatusValue
    {
        /// <summary>
        /// 断線
        /// </summary>
        BreakWire = 0x40,

        /// <summary>
        /// 未接続
        /// </summary>
        ConnctFail = 0x80,

        /// <summary>
        /// 接続終了
        /// </summary>
        ConnctedFail = 0x100,

        /// <summary>
        /// 確認中
        /// </summary>
        Checking = 0x200,

        /// <summary>
        /// 接続終了(ネットワークアダプタ情報変更)
        /// </summary>
        ConnctedFailChgNtAd = 0x400,

        /// <summary>
        /// プロジェクト読込のみ
        /// </summary>
        ProjectReadOnly = 0x800,

        /// <summary>
        /// プロジェクトオープン済
        /// </summary>
        ProjectOpen = 0x1000,

        /// <summary>
        /// 運転中
        /// </summary>
        Running = 0x20000,

        /// <summary>
        /// Warning発生
        /// </summary>
        Warning = 0x40000,

        /// <summary>
        /// Alarm発生
        /// </summary>
        Alarm = 0x80000,

        /// <summary>
        /// 転送中
        /// </summary>
        Transfering = 0x100000,

        /// <summary>
        /// ベリファイ中
        /// </summary>
        Veryfying = 0x200000,

        /// <summary>
        /// コネクト状態（接続中）
        /// </summary>
        Conncting = 0x400000,

        /// <summary>
        /// オンライン状態（動作中）
        /// </summary>
        Online = 0x800000,

        /// <summary>
        /// プロ編集モード
        /// </summary>
        Professional = -2147483648,                 //0x80000000
    }


    /// <summary>
    /// 機能ID(MAI_GETSTSで使用)
    /// </summary>
    public enum GetMonitorIds : uint
    {
        EncoderType = 0x00000008,   //bit3 エンコータ種類
        DebugDrive = 0x00000010,    //bit4 デバグドライブ
        AlarmWarning = 0x00000020,   //bit5 アラームワーニング
        AxisStatus = 0x00000040,   //bit6 モータステータス
        InputStatus = 0x00000080,   //bit7 入力ステータス
        OutputStatus = 0x00000100,   //bit8 出力ステータス
        EthernetDiag = 0x00000200,   //bit9 EtherNet診断
    }


    /// <summary>
    /// 機能ID(MAI_GETMAで使用)
    /// </summary>
    public enum GetMAIds : uint
    {
        SystemInfo = 0x00000001,   //bit0 システム情報
        MaxMotorSpeed = 0x00000002,   //bit1 最大モータ速度
        EtherCheck = 0x00000004,   //bit2 EtherNet状態確認
        EncoderType = 0x00000008,   //bit3 エンコータ種類
        DebugDrive = 0x00000010,    //bit4 デバグドライブ
        AlarmWarning = 0x00000020,   //bit5 アラームワーニング
        AxisStatus = 0x00000040,   //bit6 モータステータス
        InputStatus = 0x00000080,   //bit7 入力ステータス
        OutputStatus = 0x00000100,   //bit8 出力ステータス
        EthernetDiag = 0x00000200,   //bit9 Ethernet診断
        OutAxis_Pub = 0x00000400,   //bit10 仮軸情報
    }


    /// <summary>
    /// チェック結果
    /// </summary>
    public enum CheckResultType
    {
        Unknown = 0,
        /// <summary>
        /// エラー
        /// </summary>
        Error = 1,
        /// <summary>
        /// 警告
        /// </summary>
        Warning = 2,
    }




    /// <summary>
    /// ヘルプ参照タイプ
    /// </summary>
    public enum HelpViewerType
    {
        Unknown = 0,

        /// <summary>
        /// システムセットアップ
        /// </summary>
        ConfigDlg = 1,

        /// <summary>
        /// サーボユニット定義
        /// </summary>
        ServoUnitDefDlg = 2,

        /// <summary>
        /// 入力ユニット定義
        /// </summary>
        InputUnitDefDlg = 3,

        /// <summary>
        /// 出力ユニット定義
        /// </summary>
        OutputUnitDefDlg = 4,

        /// <summary>
        /// シリアルケーブルの接続について
        /// パソコンのCOMポートについて
        /// </summary>
        CommunicationSettingDlg = 5,

        /// <summary>
        /// MPシリーズ PLC機能ユニットの接続について
        /// </summary>
        PLCConnectSettingDlg = 6,

        Manual = 7,
    }


    /// <summary>
    /// 切り出す方向を表します。
    /// </summary>
    public enum CutDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }


    /// <summary>
    /// 原点復帰タイプ
    /// </summary>
    public enum HomingType
    {
        /// <summary>
        /// DEC-C
        /// </summary>
        DEC_C = 0,
        /// <summary>
        /// C
        /// </summary>
        C = 1,
        /// <summary>
        /// OT-C
        /// </summary>
        OT_C = 2,
    }

    /// <summary>
    /// 原点復帰方向
    /// </summary>
    public enum HomingDirection
    {
        /// <summary>
        /// 正転
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 反転
        /// </summary>
        Reverse = 1,
    }
}
