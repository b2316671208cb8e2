namespace MAWorks.Function.Common
{
    /// <summary>
    /// ソフトウェア戻り値定義
    /// </summary>
    public enum MAWErrorCode : long
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        OK = 0x00000000,

        /// <summary>
        /// 異常終了
        /// </summary>
        NG = 0xFFFFFFFF,

        /// <summary>
        /// 速度補正失敗
        /// </summary>
        ERR_SPEED_CORRECT_FAIL = 0xF0000001,

        /// <summary>
        /// 不正プロジェクトファイル
        /// </summary>
        ERR_INVALID_PRJFILE = 0xF0000002,

        /// <summary>
        /// 未読込データ
        /// </summary>
        ERR_NOTEXPT_DATA = 0xF0000003,

        /// <summary>
        /// ファイル出力失敗
        /// </summary>
        ERR_EXPORT_FAIL = 0xF0000004,

        /// <summary>
        /// 確認失敗
        /// </summary>
        ERR_CHECK_FAIL = 0xF0000005,

        /// <summary>
        /// 見え消し失敗
        /// </summary>
        ERR_VERIFY_FAIL = 0xF0000006,

        /// <summary>
        /// プロジェクト保存エラー
        /// </summary>
        ERR_NTSAVEPJ = 0xF0000007,

        /// <summary>
        /// CMサーバー起動タイムアウト
        /// </summary>
        ERR_TMOUT_CMSVR_STUP = 0xF0000008,

        /// <summary>
        /// 未接続
        /// </summary>
        ERR_NOT_CONNECTED = 0xF0000100,

        /// <summary>
        /// レジストリ読込み失敗
        /// </summary>
        ERR_REGREAD_FAIL = 0xF0000200,

        /// <summary>
        /// レジストリ書込み失敗
        /// </summary>
        ERR_REGWRITE_FAIL = 0xF0000300,

        /// <summary>
        /// 接続失敗
        /// </summary>
        ERR_CONNECT_FAIL = 0xF0000400,

        /// <summary>
        /// ポート設定失敗
        /// </summary>
        ERR_CONNECT_FAIL_SETPORT = 0xF0000501,

        /// <summary>
        /// アダプタIPアドレス設定失敗
        /// </summary>
        ERR_CONNECT_FAIL_SETADPIP = 0xF0000502,

        /// <summary>
        /// ポートオープン失敗
        /// </summary>
        ERR_CONNECT_FAIL_PORTOPEN = 0xF0000503,

        /// <summary>
        /// 接続済み
        /// </summary>
        ERR_CONNECT_FAIL_ALREADY = 0xF0000504,

        /// <summary>
        /// プロジェクト保存失敗
        /// </summary>
        ERR_CONNECT_FAIL_NTSAVEPJ = 0xF0000505,

        /// <summary>
        /// モード遷移失敗
        /// </summary>
        ERR_CONNECT_FAIL_NTSPFMMV = 0xF0000506,

        /// <summary>
        /// Warning注意登録上限超過
        /// </summary>
        WAN_ALREADY_REGIST_MAXEVENT = 0xF1000001,

        /// <summary>
        /// INFO　速度補正完了
        /// </summary>
        INF_SPEED_CORRECT_COMP = 0xF2000001,

        /// <summary>
        /// INFO　不一致
        /// </summary>
        INF_VERIFY_DISCORD = 0xF2000002,

        /// <summary>
        /// 引数エラー
        /// </summary>
        PARAM_ERR = 0xFE000001,

        /// <summary>
        /// ワークパスが見つからない
        /// </summary>
        SYSTEM_FAIL_NOTFIND_WKDATAPATH = 0xFF000001,
        SYSTEM_FAIL_NOTFIND_SIGMAWIN = 0xFF000002,
        SYSTEM_FAIL_NOTFIND_MANUAL = 0xFF000003,

        /// <summary>
        /// 対象機種がソフトウェア未サポート
        /// </summary>
        SYSTEM_FAIL_NOTSUPT_MODEL = 0xFF000004,
    }
}
