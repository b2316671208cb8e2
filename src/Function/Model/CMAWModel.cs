using System;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// MAシリーズ ソフトウェアモデルの基底クラス
    /// (モデル共通のレジスタ定義を持つ)
    /// </summary>
    internal abstract class CMAWModel
    {
        #region --- レジスタ定義 ---

        /// <summary>
        /// アラーム・ワーニング発生種別(M1001)のビット
        /// </summary>
        public enum CALL_ALMWRNINC : ushort
        {
            /// <summary>CPUアラーム</summary>
            CPUALMON = 0x0001,
            /// <summary>M2アラーム</summary>
            M2ALMON = 0x0002,
            /// <summary>Ethernetアラーム</summary>
            ETHERALMON = 0x0004,
            /// <summary>シリアルアラーム</summary>
            SERIALALMON = 0x0008,
            /// <summary>軸アラーム</summary>
            AXALMON = 0x0010,
            /// <summary>IOアラーム</summary>
            IOALMON = 0x0020,
            /// <summary>出力アラーム</summary>
            OUTALMON = 0x0040,
            /// <summary>入力アラーム</summary>
            INALMON = 0x0080,
            /// <summary>軸ワーニング</summary>
            AX_WARNING = 0x0400,
            /// <summary>IOワーニング</summary>
            IO_WARNING = 0x0800,
            /// <summary>出力ワーニング</summary>
            OUT_WARNING = 0x1000,
            /// <summary>入力ワーニング</summary>
            IN_WARNING = 0x2000,
        }

        /// <summary>
        /// ワード数・アドレスオフセットの定数
        /// </summary>
        public enum DWORDBASE
        {
            /// <summary>0</summary>
            DW000 = 0,
            /// <summary>1ワード</summary>
            DW001 = 1,
            /// <summary>2(1ワードのバイト数、2ワード)</summary>
            DW002 = 2,
            /// <summary>3ワード</summary>
            DW003 = 3,
            /// <summary>10ワード(入出力点毎の間隔)</summary>
            DW010 = 10,
            /// <summary>64ワード(入出力点数)</summary>
            DW064 = 64,
            /// <summary>100ワード(軸毎の間隔)</summary>
            DW100 = 100,
        }

        /// <summary>
        /// アラーム・ワーニング詳細のレジスタアドレス(Mレジスタ)
        /// </summary>
        public enum DWORDDATA
        {
            /// <summary>CPUアラームコード</summary>
            DD1002 = 1002,
            /// <summary>M2アラームコード</summary>
            DD1003 = 1003,
            /// <summary>Ethernetアラームコード</summary>
            DD1004 = 1004,
            /// <summary>シリアルアラームコード</summary>
            DD1005 = 1005,
            /// <summary>軸1 状態の先頭(サーボアラームコード、軸アラーム、軸ワーニング)</summary>
            DD1201 = 1201,
            /// <summary>IOアラーム・ワーニングの先頭</summary>
            DD2000 = 2000,
            /// <summary>出力点1 アラーム・ワーニング</summary>
            DD2101 = 2101,
            /// <summary>入力点1 アラーム・ワーニング</summary>
            DD2741 = 2741,
            /// <summary>出力の論理局(64点)</summary>
            DD7008 = 7008,
            /// <summary>入力の論理局(64点)</summary>
            DD7072 = 7072,
        }

        /// <summary>
        /// モデル共通の定数
        /// </summary>
        public static class Consts
        {
            /// <summary>アラーム・ワーニングを取得するサーボ軸数</summary>
            public const int SV_OVRALM_MAXNUM = 4;
            /// <summary>アラーム・ワーニングを取得する入出力点数</summary>
            public const int IO_OVRALM_MAXNUM = 64;
        }

        #endregion

        #region --- コンストラクタ ---

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected CMAWModel()
        {
        }

        #endregion
    }
}
