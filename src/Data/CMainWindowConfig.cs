namespace MAWorks.Data {
    /// <summary>
    /// メインウィンドウの表示設定
    /// </summary>
    public class CMainWindowConfig {

        #region プロパティ
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// ウィンドウ状態(最大化/標準)
        /// </summary>
        public WindowStatus Status { get; set; }

        /// <summary>
        /// リボンを最小化するか
        /// </summary>
        public bool RibbonMinimize { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ(初期値は出荷時の MAWorks.xml と同じ)
        /// </summary>
        public CMainWindowConfig() {
            // Defaults are 1024 wide by 768 high, in the normal (not maximized) state, with the
            // ribbon not minimized. No minimum size is enforced.
            this.Height = 768;
            this.Width = 1024;
            this.Status = WindowStatus.Normal;
            this.RibbonMinimize = false;
        }
        #endregion
    }
}
