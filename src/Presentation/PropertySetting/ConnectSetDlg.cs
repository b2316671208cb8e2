/*
 * Communication settings dialog built on PropertySettingDlg, with a ConnectSetDlgContent as its
 * body. A nested CSettingInfo bundles one address set with the direct-entry strings for changing
 * the MA address.
 */
using MAWorks.Function.Common;
using MAWorks.Data;

namespace MAWorks.Presentation.PropertySetting {
    /// <summary>
    /// 通信設定ダイアログ
    /// </summary>
	public class ConnectSetDlg : PropertySettingDlg {

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public ConnectSetDlg() : base(new ConnectSetDlgContent()) {
            // The content is read back from DlgContent so this window can be set as its parent.
            // The window layout comes from the shared settings, and IsEnableClose is turned off.
            ConnectSetDlgContent Content = this.DlgContent as ConnectSetDlgContent;
            Content.ParentWindow = this;
            this.DlgConfig = CData.GetInstance().Setting.WindowConfig.CommunicationSettingDlgCongig;
            this.IsEnableClose = false;
		}

        /// <summary>
        /// 通信設定情報クラス
        /// </summary>
        public class CSettingInfo {
            /// <summary>
            /// NetWorkAdapter is not set by the constructor, so it starts null while the other
            /// strings start empty.
            /// </summary>
            public string NetWorkAdapter;
            /// <summary>
            /// 接続リスト
            /// </summary>
            public CConnectionHistory PC_MAConnectionSetting;

            /// <summary>
            /// MAのIPアドレス(直接入力用)
            /// </summary>
            public string MAChg_IPAddress;

            /// <summary>
            /// サブネットマスク(直接入力用)
            /// </summary>
            public string MAChg_SubnetMask;

            /// <summary>
            /// デフォルトゲートウェイ(直接入力用)
            /// </summary>
            public string MAChg_DefaultGateway;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public CSettingInfo() {
                this.PC_MAConnectionSetting = new CConnectionHistory();
                this.MAChg_IPAddress = "";
                this.MAChg_SubnetMask = "";
                this.MAChg_DefaultGateway = "";
            }
        }
    }
}
