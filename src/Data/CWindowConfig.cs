/*
 * Groups the window layout settings. The constructor creates one main window setting, one
 * information area setting and six property dialog settings. They are exposed through properties
 * with private setters, so each object stays the same instance while its own values remain
 * editable.
 */
namespace MAWorks.Data {
    /// <summary>
    /// ウィンドウ設定情報(MAWorks.xml の WindowConfig)
    /// </summary>
    public class CWindowConfig {

        #region プロパティ
        /// <summary>
        /// メインウィンドウ
        /// </summary>
        public CMainWindowConfig MainWindowConfig { get; private set; }

        /// <summary>
        /// 情報領域
        /// </summary>
        public CInfoAreaConfig InfoAreaConfig { get; private set; }

        /// <summary>
        /// 環境設定ダイアログ
        /// </summary>
        public CPropertyDialogConfig ConfigDlgConfig { get; private set; }

        /// <summary>
        /// サーボユニット定義ダイアログ
        /// </summary>
        public CPropertyDialogConfig ServoUnitDefDlgConfig { get; private set; }

        /// <summary>
        /// 入力ユニット定義ダイアログ
        /// </summary>
        public CPropertyDialogConfig InputUnitDefDlgConfig { get; private set; }

        /// <summary>
        /// 出力ユニット定義ダイアログ
        /// </summary>
        public CPropertyDialogConfig OutputUnitDefDlgConfig { get; private set; }

        /// <summary>
        /// 通信設定ダイアログ
        /// </summary>
        public CPropertyDialogConfig CommunicationSettingDlgCongig { get; private set; }

        /// <summary>
        /// PLC通信設定ダイアログ
        /// </summary>
        public CPropertyDialogConfig PLCCommunicationSettingDlgCongig { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ(初期値は出荷時の MAWorks.xml と同じ)
        /// </summary>
        public CWindowConfig() {
            this.MainWindowConfig = new CMainWindowConfig();
            this.InfoAreaConfig = new CInfoAreaConfig();
            // The arguments are height, width and separator position, in that order, so the
            // configuration dialog starts 400 high and 600 wide with the separator at 400.
            this.ConfigDlgConfig = new CPropertyDialogConfig(400, 600, 400);
            // This and the following dialogs all start 600 high and 800 wide with the separator at
            // 400. Each has its own instance, so resizing one leaves the others unchanged.
            this.ServoUnitDefDlgConfig = new CPropertyDialogConfig(600, 800, 400);
            this.InputUnitDefDlgConfig = new CPropertyDialogConfig(600, 800, 400);
            this.OutputUnitDefDlgConfig = new CPropertyDialogConfig(600, 800, 400);
            this.CommunicationSettingDlgCongig = new CPropertyDialogConfig(600, 800, 400);
            this.PLCCommunicationSettingDlgCongig = new CPropertyDialogConfig(600, 800, 400);
        }
        #endregion
    }
}
