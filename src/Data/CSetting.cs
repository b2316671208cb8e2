namespace MAWorks.Data {
    /// <summary>
    /// MA2008設定ファイルの明細
    /// </summary>
    public class CSetting {

        /// <summary>
        /// 設定情報
        /// </summary>
        public CConfig Config { get; private set; }

        /// <summary>
        /// ウィンドウ情報
        /// </summary>
        public CWindowConfig WindowConfig { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CSetting() {
            // Created once here. The private setters mean outside code can neither replace nor
            // null either part.
            this.Config = new CConfig();
            this.WindowConfig = new CWindowConfig();
        }
    }
}
