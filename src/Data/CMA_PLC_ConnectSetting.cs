namespace MAWorks.Data {
    /// <summary>
    /// シーケンスの接続箇所一覧の各項目用
    /// </summary>
    public class CMA_PLC_ConnectSetting {
        /// <summary>
        /// NO
        /// </summary>
        public int No;

        /// <summary>
        /// 自局ポート番号
        /// </summary>
        public int OwnPortNo;

        /// <summary>
        /// パッシブか
        /// </summary>
        public PassiveModes PassiveMode;

        /// <summary>
        /// 接続先文字列
        /// </summary>
        public string DstIPAddress;

        /// <summary>
        /// 接続先ポート番号
        /// </summary>
        public int DstPortNo;

        /// <summary>
        /// 通信方法
        /// </summary>
        public ConnectionTypes ConnectionType;

        /// <summary>
        /// 通信形式
        /// </summary>
        public ProtocolTypes ProtocolType;

        /// <summary>
        /// コード形式
        /// </summary>
        public Codes Code;

        /// <summary>
        /// ノード番号
        /// </summary>
        public int NodeAddress;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CMA_PLC_ConnectSetting() {
            // Every entry starts with No 0 and the NON / UnPassive values.
            // GetMA_PLC_ConnectSetting(0) can therefore match an entry whose number was never
            // assigned.
            this.No = 0;
            this.OwnPortNo = 0;
            this.PassiveMode = PassiveModes.UnPassive;
            this.DstIPAddress = "";
            this.DstPortNo = 0;
            this.ProtocolType = ProtocolTypes.NON;
            this.ConnectionType = ConnectionTypes.NON;
            this.Code = Codes.NON;
            this.NodeAddress = 0;
        }


    }
}
