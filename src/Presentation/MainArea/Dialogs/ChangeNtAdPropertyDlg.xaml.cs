/*
 * A confirmation dialog that shows a network adapter's current and new IP settings side by side,
 * with a checkbox to stop the announcement from appearing again. Call SetNetworkAdapterInfo before
 * showing the dialog. It requires both settings to belong to the same MAC address and looks the
 * adapter up by that address through CMAProvider to get its display name. For each side it shows
 * either the static address, subnet mask and gateway, or a DHCP label. The checkbox is the inverse
 * of AnnounceChangeNetwork, and the OK button writes the inverse back before closing with a true
 * result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorksProvider;
using System.Net;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// ChangeNtAdPropertyDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeNtAdPropertyDlg : Window
    {
        #region コンストラクタ
        /// <summary>
        /// The checkbox is worded as "do not show again", so it is initialised to the negation of
        /// AnnounceChangeNetwork.
        /// </summary>
        public ChangeNtAdPropertyDlg()
        {
            InitializeComponent();

            // 今後このメッセージを表示しない
            uiChkBox_HideBackupMessage.IsChecked = !(CData.GetInstance().Setting.Config.AnnounceChangeNetwork);
        }
        #endregion

        /// <summary>
        /// ネトワークアダプタをセットする
        /// </summary>
        /// <param name="in_CurNetworkAdpterInfo"></param>
        /// <param name="in_NewNetworkAdpterInfo"></param>
        public void SetNetworkAdapterInfo(NetworkAdpterInfo in_CurNetworkAdpterInfo, NetworkAdpterInfo in_NewNetworkAdpterInfo)
        {
            try
            {
                // Current and new settings must describe the same adapter. A mismatch raises
                // PARAM_ERR before any label is filled.
                if (in_CurNetworkAdpterInfo.MacAddress != in_NewNetworkAdpterInfo.MacAddress)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // LANアダプターを取得する
                CMAP_NetworkAdapterInfo info = null;
                // info starts as null and is passed by ref, so the provider fills it in for the
                // MAC address.
                CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(in_CurNetworkAdpterInfo.MacAddress, ref info);
                uiLabel_NetworkAdapterName.Text = CCommon.GetNetWorkAdapterString(info);

                #region Current
                // A static setting shows its three values, each prefixed with ":" to follow the
                // label captions.
                if (!in_CurNetworkAdpterInfo.IsDHCP)
                {
                    uiLabel_Cur_IPAddress.Text = ":" + in_CurNetworkAdpterInfo.IPAddress;
                    uiLabel_Cur_SubnetMask.Text = ":" + in_CurNetworkAdpterInfo.Subnetmask;
                    uiLabel_Cur_DefaultGateway.Text = ":" + in_CurNetworkAdpterInfo.Defaultgateway;

                    // 情報を表示
                    uiCurNetworkSettingInfo.Visibility = Visibility.Visible;
                    // Hidden rather than Collapsed keeps the element's layout space, so the dialog
                    // size does not change between the DHCP and static cases.
                    uiLabel_Cur_DHCP.Visibility = Visibility.Hidden;
                }
                else
                {
                    // 情報を表示しない
                    uiCurNetworkSettingInfo.Visibility = Visibility.Hidden;
                    uiLabel_Cur_DHCP.Visibility = Visibility.Visible;
                }
                #endregion

                #region New
                // Applies the same static-or-DHCP choice to the new setting, independently of the
                // current one.
                if (!in_NewNetworkAdpterInfo.IsDHCP)
                {
                    uiLabel_New_IPAddress.Text = ":" + in_NewNetworkAdpterInfo.IPAddress;
                    uiLabel_New_SubnetMask.Text = ":" + in_NewNetworkAdpterInfo.Subnetmask;
                    uiLabel_New_DefaultGateway.Text = ":" + in_NewNetworkAdpterInfo.Defaultgateway;

                    // 情報を表示
                    uiNewNetworkSettingInfo.Visibility = Visibility.Visible;
                    uiLabel_New_DHCP.Visibility = Visibility.Hidden;
                }
                else
                {
                    // 情報を表示しない
                    uiNewNetworkSettingInfo.Visibility = Visibility.Hidden;
                    uiLabel_New_DHCP.Visibility = Visibility.Visible;
                }
                #endregion
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #region ボタンイベント
        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="in_sender">イベント発生オブジェクト</param>
        /// <param name="in_e">イベント引数</param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                // Stores the inverse of the checkbox, so a checked box turns AnnounceChangeNetwork
                // off.
                CData.GetInstance().Setting.Config.AnnounceChangeNetwork = !(uiChkBox_HideBackupMessage.IsChecked.Value);

                // This makes ShowDialog return true to the caller.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

        }
}
