// メーカーの通信ライブラリ MAWorksProvider の代替（スタンドイン）。MA100 コントローラを模擬する。
// Stands in for the maker's communication library MAWorksProvider and simulates an MA100 controller.
using System;

namespace MAWorksProvider
{
    #region 列挙型

    /// <summary>通信ライブラリのエラーコード（0 が正常）</summary>
    public enum MAPErrorCode
    {
        OK = 0,                     // 正常
        INVALID_PARAMETER,          // パラメータ不正
        NOT_STARTED,                // コミュニケーションプラットフォーム・通信ポートが未起動
        NOT_CONNECTED,              // 未接続
        TIMEOUT,                    // 応答なし（指定IPアドレスにMAがいない）
        INVALID_ADDRESS,            // レジスタアドレス範囲外
        NOT_FOUND,                  // ネットワークアダプターが見つからない
        RESOURCE_ALREADY_EXISTS,    // リソースが既に存在する
    }

    /// <summary>レジスタのデータ型</summary>
    public enum MAPRegType { WORD = 16, LONG = 32 }

    /// <summary>レジスタのデータ型（ビット幅）</summary>
    public enum MAP_RegType { MREG_TYPE16 = 16, MREG_TYPE32 = 32 }

    /// <summary>レジスタ種別（3 = Mレジスタ）</summary>
    public enum MAP_RegId { MREG_RG = 3 }

    /// <summary>レジスタ種別（局指定、3 = Mレジスタ）</summary>
    public enum MAP_StationNumber { STATION_MSW = 3 }

    /// <summary>レジスタアクセスのデータ型（READ = ワード読み出し）</summary>
    public enum MAP_RegMode { READ = 16 }

    /// <summary>CPU制御モード（Reset = CPU停止・再開）</summary>
    public enum MAPCpuCtrlMode { Reset }

    /// <summary>CPU制御フラグ（Set = 停止、Reset = 再開）</summary>
    public enum MAPCpuCtrlFlag { Reset, Set }

    /// <summary>ロード制御モード（Backup = 転送データのバックアップ）</summary>
    public enum MAPLoadCtrlMode { Backup }

    /// <summary>ロード制御フラグ（Set = 実行）</summary>
    public enum MAPLoadCtrlFlag { Set = 1 }

    #endregion

    #region レジスタアクセス構造体（Number はワード数）

    /// <summary>レジスタリードのブロック</summary>
    public struct MAP_RegRblk
    {
        /// <summary>レジスタ種別</summary>
        public int Reg;
        /// <summary>データ型</summary>
        public int Type;
        /// <summary>先頭アドレス</summary>
        public uint Address;
        /// <summary>ワード数</summary>
        public uint Number;
    }

    /// <summary>レジスタリード要求</summary>
    public struct MAP_RegRreq
    {
        /// <summary>ブロック数</summary>
        public uint BlockCnt;
        /// <summary>エラー情報（エラーになったブロック番号、1始まり）</summary>
        public uint ErrorInf;
        /// <summary>MAP_RegRblk の配列</summary>
        public IntPtr pRegPrm;
    }

    /// <summary>レジスタリード応答（バッファは呼び出し側が確保する）</summary>
    public struct MAP_RegRans
    {
        /// <summary>バッファのバイト数</summary>
        public uint Size;
        /// <summary>読み出し先バッファ</summary>
        public IntPtr pBuffer;
    }

    /// <summary>レジスタライトのブロック</summary>
    public struct MAP_RegWblk
    {
        /// <summary>レジスタ種別</summary>
        public ushort Reg;
        /// <summary>データ型</summary>
        public ushort Type;
        /// <summary>先頭アドレス</summary>
        public uint Address;
        /// <summary>ワード数</summary>
        public ushort Number;
        /// <summary>書き込みデータ（2×Number バイト）</summary>
        public IntPtr pBuffer;
        /// <summary>書き込みマスク（この代替では使わない）</summary>
        public IntPtr pBufferMask;
    }

    /// <summary>レジスタライト要求</summary>
    public struct MAP_RegWreq
    {
        /// <summary>ブロック数</summary>
        public uint BlockCnt;
        /// <summary>エラー情報（エラーになったブロック番号、1始まり）</summary>
        public uint ErrorInf;
        /// <summary>MAP_RegWblk の配列</summary>
        public IntPtr pRegPrm;
    }

    /// <summary>レジスタライト応答</summary>
    public struct MAP_RegWans
    {
    }

    #endregion
}
