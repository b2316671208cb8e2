using MAWorks.Function.Define;

namespace MAWorks.Data
{
    /// <summary>
    /// 選択中ドライブ情報
    /// </summary>
    public struct SelectDriveInfo
    {
        /// <summary>
        /// ドライブ指令のユニットタイプ
        /// </summary>
        public UnitTypes UnitType;

        /// <summary>
        /// ドライブ指令のユニット番号
        /// </summary>
        public int UnitNo;

        /// <summary>
        /// ドライブ指令の所属チャートページ番号
        /// </summary>
        public int ChartPageNo;

        /// <summary>
        /// ドライブ指令の開始時刻
        /// </summary>
        public decimal DriveStartTime;
    }


    /// <summary>
    /// 選択中リンク情報
    /// </summary>
    public struct SelectLinkInfo
    {
        /// <summary>
        /// リンク指令の所属チャートページ番号
        /// </summary>
        public int ChartPageNo;

        /// <summary>
        /// リンク元位置指令情報
        /// </summary>
        public CLinkCommandData SrcCommandData;

        /// <summary>
        /// リンク先位置指令情報
        /// </summary>
        public CLinkCommandData DstCommandData;
    }


    /// <summary>
    /// チャートページ情報
    /// </summary>
    public struct ChartPageInfo
    {
        /// <summary>
        /// 属するユニットタイプ
        /// </summary>
        public UnitTypes UnitType;

        /// <summary>
        /// 属するユニット番号
        /// </summary>
        public int UnitNo;

        /// <summary>
        /// チャートページ番号
        /// </summary>
        public int ChartPageNo;
    }


    /// <summary>
    /// ネットワークアダプタ情報
    /// </summary>
    public struct NetworkAdpterInfo
    {
        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MacAddress;

        /// <summary>
        /// DHCP使用有無
        /// </summary>
        public bool IsDHCP;

        /// <summary>
        /// IPアドレス
        /// </summary>
        public string IPAddress;

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public string Subnetmask;

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        public string Defaultgateway;
    }
}
