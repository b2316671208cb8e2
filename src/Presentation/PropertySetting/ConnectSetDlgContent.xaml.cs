/*
 * Backs a WPF property page that sets how the PC reaches a controller: the network adapter, the
 * PC's own IP address, subnet mask and gateway, the controller's IP address, and an optional new
 * address set for the controller. The constructor loads fallback defaults from the controller
 * master, fills the adapter and connection-history combo boxes, and loads the stored
 * change-address fields from the project data in CData. The user takes the controller address from
 * the label or a history entry, or searches the network. A search validates the PC fields, stores
 * the adapter setup in FindAdpter and lets the main window's progress dialog run SerchMA, which
 * hands the found controllers back to the grid through the Dispatcher. The host reads results
 * through CheckValue, IsCanOKClose and GetPropertyData, which all depend on GetMA_IPAddress, whose
 * answer changes with the checked radio button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MAWorksProvider;
using MAWorks.Data;
using MAWorks.Resources;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// ConnectSetDlgContent.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectSetDlgContent : System.Windows.Controls.UserControl, IPropertySettingDlgContent
    {
        // 親ウインドウ
        public Window ParentWindow;
        // デフォルト設定情報
        private CConnectionHistory DefaultSetting;
        /// <summary>
        /// Adapter setup for the network search. uiButton_SearchMA_Click builds it just before the
        /// progress dialog starts, and SerchMA reads it; it stays null until then.
        /// </summary>
        private CMAP_NetworkAdapterInfo FindAdpter;

        /// <summary>
        /// Each brush holds the control's original background, captured on the first validation
        /// pass, so a field painted red can be restored once its value passes.
        /// </summary>
        private Brush BackgroundBrush_UseNWAdapter;
        private Brush BackgroundBrush_PC_IPAddress;
        private Brush BackgroundBrush_PC_SubnetMask;
        private Brush BackgroundBrush_PC_DefaultGateway;
        private Brush BackgroundBrush_MAInNetWork;
        private Brush BackgroundBrush_MAChg_IPAddress;
        private Brush BackgroundBrush_MAChg_SubnetMask;
        private Brush BackgroundBrush_MAChg_DefaultGateway;

        /// <summary>
        /// Title, panel and help type are read by the host dialog through
        /// IPropertySettingDlgContent.
        /// </summary>
        public string PropertyTitle
        {
            get
            {
                return YeResource.GetString("DLGCN_TITLE");
            }
        }

        /// <summary>
        /// Returns the panel from the XAML, so the host can place this page's content.
        /// </summary>
        public Panel PropertyPanel
        {
            get
            {
                return uiPropertyPanel;
            }
        }

        /// <summary>
        /// Help opened for this page is always the communication settings topic.
        /// </summary>
        public HelpViewerType HelpType
        {
            get { return HelpViewerType.CommunicationSettingDlg; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConnectSetDlgContent()
        {
            // Must run first, because every later step writes to the named controls it creates.
            InitializeComponent();

            // The steps below run in a fixed order. GetDefaultSetting must fill DefaultSetting
            // before InitNetWorkSetting selects the first history item, because selecting the
            // "new" entry copies DefaultSetting into any blank field.
            ParentWindow = null;

            // 初期化
            uiLabel_ConnectHistory.Text = "";

            // デフォルト設定情報取得
            GetDefaultSetting();

            // ネットワーク情報取得
            InitNetWorkAdapter();

            // ネットワーク設定情報初期化
            InitNetWorkSetting();

            // MA通信設定初期化
            InitMACnnSetting();

            // Cleared here, after all the initialization above has finished.
            FindAdpter = null;
        }

        /// <summary>
        /// デフォルト設定情報取得
        /// </summary>
        private void GetDefaultSetting()
        {
            // Loads fallback PC and controller addresses from the first row of the controller
            // master. These fill blank fields when the user picks the "new" entry.
            DataTable TabConfigMaster = null;

            try
            {
                // Replaced on every call, so a failure below leaves an object that is empty or
                // only partly filled.
                DefaultSetting = new CConnectionHistory();

                // コントローラマスタを取得
                TabConfigMaster = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.Controller, null);
                // A missing table or a table with no rows is reported as NG, because row 0 is read
                // directly below.
                if (TabConfigMaster == null || TabConfigMaster.Rows.Count <= 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The "as string" casts give null for a DBNull or non-string cell, so the null
                // check below also catches empty database columns.
                DefaultSetting.PC_IPAddress     = TabConfigMaster.Rows[0]["DEF_PC_IP"] as string;
                DefaultSetting.PC_SubnetMask    = TabConfigMaster.Rows[0]["DEF_PC_SB"] as string;
                DefaultSetting.PC_DefaultGateway= TabConfigMaster.Rows[0]["DEF_PC_DF"] as string;
                DefaultSetting.MA_IPAddress     = TabConfigMaster.Rows[0]["DEF_MA_IP"] as string;
                // All four defaults are required. Any one of them missing is reported as NG, so
                // DefaultSetting never feeds a null into the address fields.
                if (DefaultSetting.PC_IPAddress     == null ||
                    DefaultSetting.PC_SubnetMask    == null ||
                    DefaultSetting.PC_DefaultGateway== null ||
                    DefaultSetting.MA_IPAddress     == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
            }
            catch (Exception e)
            {
                // Every failure in this method, including the NG codes above, ends up in
                // CMAException.ThrowException.
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// ネットワーク情報取得
        /// </summary>
        private void InitNetWorkAdapter()
        {
            // Fills the adapter combo box. Index 0 is always an "undefined" item tagged with an
            // empty string, and each adapter after it is tagged with its MAC address.
            List<CMAP_NetworkAdapterInfo> NWAdapterInfoList = new List<CMAP_NetworkAdapterInfo>();
            TextBlock Text = null;

            try
            {
                uiComboBox_UseNWAdapter.BeginInit();

                uiComboBox_UseNWAdapter.Items.Clear();

                // A failed provider call or a null list becomes an empty list, so the combo box
                // still gets its "undefined" entry.
                if (CMAProvider.GetInstance().GetNetWorkAdapterList(ref NWAdapterInfoList) != MAPErrorCode.OK || NWAdapterInfoList == null)
                {
                    NWAdapterInfoList = new List<CMAP_NetworkAdapterInfo>();
                }

                // Sorted by CMAP_NetworkAdapterInfo's own ordering, so the order of the list does
                // not depend on the order the provider returned.
                NWAdapterInfoList.Sort();

                // The empty-string tag marks "no adapter chosen". CheckValue_UseNWAdapter rejects
                // this item by its index 0, and GetNetWorkAdapter returns its empty tag.
                Text = new TextBlock();
                Text.Text = YeResource.GetString("UNDEFINED");
                Text.Tag = "";
                uiComboBox_UseNWAdapter.Items.Add(Text);

                // Display text comes from CCommon.GetNetWorkAdapterString, while the MAC address
                // in the tag is the value used for selection and for saving.
                for (int i = 0; i < NWAdapterInfoList.Count; ++i)
                {
                    CMAP_NetworkAdapterInfo NWAdapterInfo = NWAdapterInfoList[i];

                    Text = new TextBlock();
                    Text.Text = CCommon.GetNetWorkAdapterString(NWAdapterInfo);
                    Text.Tag = NWAdapterInfo.MacAddress;

                    uiComboBox_UseNWAdapter.Items.Add(Text);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // Runs in finally so the combo box leaves init mode even when filling it failed.
                uiComboBox_UseNWAdapter.EndInit();
                
                // Reselects the adapter last used from the stored configuration. If that MAC is no
                // longer listed, SetNetWorkAdapter falls back to "undefined".
                SetNetWorkAdapter(CData.GetInstance().Setting.Config.PreUseNetworkAdapter);
            }
        }

        /// <summary>
        /// ネットワークアダプタ設定
        /// </summary>
        /// <param name="in_strMACAddress">MACアドレス</param>
        public void SetNetWorkAdapter(string in_strMACAddress)
        {
            try
            {
                uiComboBox_UseNWAdapter.BeginInit();

                // Clearing the selection first makes the SelectedIndex == -1 test below show
                // whether the loop found a match.
                uiComboBox_UseNWAdapter.SelectedIndex = -1;

                // Matches on the tag string. For example, a MAC equal to the second adapter's tag
                // selects index 2. An empty string selects the "undefined" item, and a null
                // matches no item.
                foreach (object o in uiComboBox_UseNWAdapter.Items)
                {
                    FrameworkElement fe = o as FrameworkElement;
                    if (fe != null && ((string)fe.Tag == in_strMACAddress))
                    {
                        uiComboBox_UseNWAdapter.SelectedItem = fe;
                        break;
                    }
                }

                // No match, including a null or unknown MAC, falls back to index 0, the
                // "undefined" entry.
                if (uiComboBox_UseNWAdapter.SelectedIndex == -1)
                {
                    uiComboBox_UseNWAdapter.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                uiComboBox_UseNWAdapter.EndInit();
            }
        }

        /// <summary>
        /// ネットワークアダプタ取得
        /// </summary>
        /// <returns>選択しているアダプタ</returns>
        public string GetNetWorkAdapter()
        {
            // Returns the tag of the selected adapter item: a MAC address, or an empty string for
            // the "undefined" entry.
            string ret = ""; // 未定義

            try
            {
                // No selection, or a selected item whose tag is not a string, is reported as NG,
                // and ret stays empty.
                FrameworkElement fe = uiComboBox_UseNWAdapter.SelectedItem as FrameworkElement;
                if (fe == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                if (!(fe.Tag is string))
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                ret = fe.Tag as string;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        /// ネットワーク設定初期化
        /// </summary>
        private void InitNetWorkSetting()
        {
            TextBlock Text = null;

            try
            {
                uiComboBox_NetworkSetting.BeginInit();

                // The history list below comes from CData's project data, so a missing CData
                // instance is reported before it is used.
                if (CData.GetInstance() == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Format string for history labels. Entry idx is shown with idx + 1, so the first
                // history item gets number 1.
                string strText = YeResource.GetString("DLGCN_HISTORYn");

                uiComboBox_NetworkSetting.Items.Clear();

                // One item per history entry, tagged with its CConnectionHistory. With two
                // entries, for example, the items are history 1, history 2 and then "new" at index
                // 2.
                List<CConnectionHistory> ConnectHistoryList = CData.GetInstance().ProjectData.CommunicationSetting.ConnectSetting.ConnectHistory;
                for (int idx = 0; idx < ConnectHistoryList.Count; ++idx)
                {
                    CConnectionHistory ConnectHistory = ConnectHistoryList[idx];

                    Text = new TextBlock();
                    Text.Text = string.Format(strText, (idx + 1));
                    Text.Tag = ConnectHistory;

                    uiComboBox_NetworkSetting.Items.Add(Text);
                }


                // The "new" entry is always last and has a null tag.
                // uiComboBox_NetworkSetting_SelectionChanged uses that null tag to tell it apart
                // from history, and uiRadio_MAInNetWork_Checked selects it by the index
                // Items.Count - 1.
                Text = new TextBlock();
                Text.Text = YeResource.GetString("DLGCN_NEW");
                Text.Tag = null;

                uiComboBox_NetworkSetting.Items.Add(Text);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // Runs in finally, so init mode always ends, even after an exception.
                uiComboBox_NetworkSetting.EndInit();

                // Selects the first item, which is the first history entry, or "new" when the
                // history is empty. This is the selection the SelectionChanged handler reacts to.
                uiComboBox_NetworkSetting.SelectedIndex = 0;// 0個目から
            }
        }

        /// <summary>
        /// MA通信設定初期化
        /// </summary>
        private void InitMACnnSetting()
        {
            try
            {
                // The fields are blanked first, so a failure while reading the project data leaves
                // them empty rather than showing stale text.
                uiIPAddr_MAChg_IPAddress.Text = "";
                uiIPAddr_MAChg_SubnetMask.Text = "";
                uiIPAddr_MAChg_DefaultGateway.Text = "";

                // Loads the stored address set that is meant to be written to the controller.
                CConnectSetting ConnectSetting = CData.GetInstance().ProjectData.CommunicationSetting.ConnectSetting;

                // Each value is filtered by GetIPAddressStringByString, so an unset or unparsable
                // value appears as a blank field.
                uiIPAddr_MAChg_IPAddress.Text = GetIPAddressStringByString(ConnectSetting.MAChg_IPAddress);
                uiIPAddr_MAChg_SubnetMask.Text = GetIPAddressStringByString(ConnectSetting.MAChg_SubnetMask);
                uiIPAddr_MAChg_DefaultGateway.Text = GetIPAddressStringByString(ConnectSetting.MAChg_DefaultGateway);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// IPアドレスの文字列取得
        /// </summary>
        /// <param name="in_IPAddress">IPAddress(未設定の場合はnullを渡す)</param>
        /// <returns>IPAddress</returns>
        private string GetIPAddressStringByString(string in_IPAddress)
        {
            string ret = "";

            try
            {
                System.Net.IPAddress ipAddress;
                // TryParse returns false for null, so an unset value needs no separate check.
                if (System.Net.IPAddress.TryParse(in_IPAddress, out ipAddress) == true)
                {
                    //未設定の場合は、"0.0.0.0"→「空(ゴミが見える事がある為)」
                    if (ipAddress.Equals(System.Net.IPAddress.Parse("0.0.0.0")) == false)
                    {
                        // The original string is returned, not ipAddress.ToString(), so the text
                        // keeps exactly the form it had when stored.
                        ret = in_IPAddress;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        /// [イベント]ネットワーク設定コンボボックス 値変更
        /// </summary>
        /// <param name="in_sender">イベントソース</param>
        /// <param name="in_e">イベントパラメーター</param>
        private void uiComboBox_NetworkSetting_SelectionChanged(object in_sender, SelectionChangedEventArgs in_e)
        {
            try
            {
                // Fills the PC fields and the controller label from the chosen entry. A history
                // entry is loaded as is, while the "new" entry starts from defaults.
                FrameworkElement fe = uiComboBox_NetworkSetting.SelectedItem as FrameworkElement;
                if (fe == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                // A null tag means the "new" entry. See InitNetWorkSetting.
                CConnectionHistory ConnectHistory = fe.Tag as CConnectionHistory;

                // For "new", only blank fields take the defaults from DefaultSetting, so values
                // the user has already typed survive switching back to "new".
                if (ConnectHistory == null)
                {
                    //新規の場合

                    //空なら、デフォルトを設定
                    if (uiIPAddr_PC_IPAddress.Text == "") { uiIPAddr_PC_IPAddress.Text = DefaultSetting.PC_IPAddress; }
                    if (uiIPAddr_PC_SubnetMask.Text == "") { uiIPAddr_PC_SubnetMask.Text = DefaultSetting.PC_SubnetMask; }
                    if (uiIPAddr_PC_DefaultGateway.Text == "") { uiIPAddr_PC_DefaultGateway.Text = DefaultSetting.PC_DefaultGateway; }
                    if (uiLabel_ConnectHistory.Text == "") { uiLabel_ConnectHistory.Text = DefaultSetting.MA_IPAddress; }

                    // The PC fields are editable only for "new". A history entry is shown
                    // read-only.
                    uiIPAddr_PC_IPAddress.IsEnabled = true;
                    uiIPAddr_PC_SubnetMask.IsEnabled = true;
                    uiIPAddr_PC_DefaultGateway.IsEnabled = true;

                    // Both branches check the connect-history radio button. This disables the
                    // search controls through uiRadio_ConnectHistory_Checked, so GetMA_IPAddress
                    // reads the label.
                    uiRadio_ConnectHistory.IsChecked = true;
                }
                else
                {
                    //編集の場合

                    uiIPAddr_PC_IPAddress.Text = ConnectHistory.PC_IPAddress;
                    // A history entry overwrites all four values, including anything the user
                    // typed.
                    uiIPAddr_PC_SubnetMask.Text = ConnectHistory.PC_SubnetMask;
                    uiIPAddr_PC_DefaultGateway.Text = ConnectHistory.PC_DefaultGateway;
                    uiLabel_ConnectHistory.Text = ConnectHistory.MA_IPAddress;

                    uiIPAddr_PC_IPAddress.IsEnabled = false;
                    uiIPAddr_PC_SubnetMask.IsEnabled = false;
                    uiIPAddr_PC_DefaultGateway.IsEnabled = false;

                    uiRadio_ConnectHistory.IsChecked = true;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// [イベント]操作パネル接続ラジオボタン チェックオン
        /// </summary>
        /// <param name="in_sender">イベントソース</param>
        /// <param name="in_e">イベントパラメーター</param>
        private void uiRadio_ConnectHistory_Checked(object in_sender, RoutedEventArgs in_e)
        {
            // When the address comes from the label or history, the search button and result grid
            // are unused, so both are disabled.
            uiButton_SearchMA.IsEnabled = false;
            uiDataGrid_MAInNetWork.IsEnabled = false;
        }

        /// <summary>
        /// [イベント]ネットワーク上の操作パターン
        /// </summary>
        /// <param name="in_sender">イベントソース</param>
        /// <param name="in_e">イベントパラメーター</param>
        private void uiRadio_MAInNetWork_Checked(object in_sender, RoutedEventArgs in_e)
        {
            // Enables the search path. The controller address now comes from the selected grid
            // row, as read by GetMA_IPAddress.
            uiButton_SearchMA.IsEnabled = true;
            uiDataGrid_MAInNetWork.IsEnabled = true;

            // Switches to the last item, "new", so the PC fields become editable for the search.
            // This assignment raises the selection-change handler, which checks
            // uiRadio_ConnectHistory.
            uiComboBox_NetworkSetting.SelectedIndex = uiComboBox_NetworkSetting.Items.Count - 1;// 最後の「新規」選択

            // Checks this radio button again, because the selection-change handler above has just
            // checked uiRadio_ConnectHistory.
            uiRadio_MAInNetWork.IsChecked = true;
        }

        /// <summary>
        /// [イベント]MAを探すボタン
        /// </summary>
        /// <param name="in_sender">イベントソース</param>
        /// <param name="in_e">イベントパラメーター</param>
        private void uiButton_SearchMA_Click(object in_sender, RoutedEventArgs in_e)
        {
            // Steps run in this order: find the main window, validate the PC-side fields, validate
            // the adapter, confirm any backup prompt, build FindAdpter, and then run SerchMA under
            // the progress dialog. Any early return leaves FindAdpter unchanged.
            MainWindow mainWnd = null;
            CMAP_NetworkAdapterInfo NWAdapter = new CMAP_NetworkAdapterInfo();

            try
            {
                // The progress dialog is opened through the application's MainWindow, so a missing
                // or differently typed main window is reported as NG.
                mainWnd = Application.Current.MainWindow as MainWindow;
                if (mainWnd == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //入力チェック
                if (CheckValueForFindMA() == true)
                {
                    // CheckValueForFindMA returns true when a check fails. It only covers the
                    // adapter and PC fields, because no controller address is chosen yet.
                    System.Windows.MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"),
                    App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                //アダプター取得
                if (CFunctionManager.GetInstance().IsValidAdpter(GetNetWorkAdapter(), ref NWAdapter, true) != true)
                {
                    return;
                }

                // IsValidAdpter has already passed for the selected MAC and filled NWAdapter. The
                // current form values are now gathered in the same CSettingInfo form the host
                // uses.
                ConnectSetDlg.CSettingInfo SettingInfo = new ConnectSetDlg.CSettingInfo();
                object Val = SettingInfo;
                CConnectionHistory Today = new CConnectionHistory();

                // Reuses GetPropertyData, so the search sees exactly the values that would be
                // saved.
                GetPropertyData(ref Val);

                Today.PC_IPAddress = SettingInfo.PC_MAConnectionSetting.PC_IPAddress;
                Today.PC_SubnetMask = SettingInfo.PC_MAConnectionSetting.PC_SubnetMask;
                Today.PC_DefaultGateway = SettingInfo.PC_MAConnectionSetting.PC_DefaultGateway;

                // PCのIPアドレスを変更して、バックアップ設定がONか?
                if (CFunctionManager.GetInstance().CheckAndShowBackUpByChangePCIP(NWAdapter, Today) == false)
                {
                    // Stops when CheckAndShowBackUpByChangePCIP returns false for the new PC
                    // address on the chosen adapter.
                    return;
                }

                //検索
                this.FindAdpter = new CMAP_NetworkAdapterInfo();

                // The search adapter gets a fixed, non-DHCP address taken from the form fields,
                // keyed by the selected adapter's MAC.
                this.FindAdpter.MacAddress = SettingInfo.NetWorkAdapter;
                this.FindAdpter.IPInfo = new CMAP_NetworkAdapterIPInfo();
                this.FindAdpter.IPInfo.IsDHCP = false;
                this.FindAdpter.IPInfo.IPAddress = SettingInfo.PC_MAConnectionSetting.PC_IPAddress;
                this.FindAdpter.IPInfo.SubnetMask = SettingInfo.PC_MAConnectionSetting.PC_SubnetMask;
                this.FindAdpter.IPInfo.DefaultGateway = SettingInfo.PC_MAConnectionSetting.PC_DefaultGateway;

                // プログレスダイアログ
                mainWnd.ShowProgressDlg(SerchMA, ParentWindow);

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// MA検索
        /// </summary>
        private void SerchMA()
        {
            try
            {

                // Runs the search with the adapter setup in FindAdpter and fills the result grid.
                // A null result is treated as an empty list.
                List<CMAP_FindInfo> MAList = CFunctionManager.GetInstance().FindMA(this.FindAdpter);
                if (MAList == null)
                {
                    MAList = new List<CMAP_FindInfo>();
                }

                // Each result keeps only its name and IP address, as MAInfo rows for the grid.
                List<MAInfo> MAListInfo = new List<MAInfo>();

                for (int i = 0; i < MAList.Count; ++i)
                {
                    CMAP_FindInfo FindInfo = MAList[i];

                    MAInfo MAInfo = new MAInfo();

                    MAInfo.ControllerName = FindInfo.Name;
                    MAInfo.IPAddress = FindInfo.IPAddress;

                    MAListInfo.Add(MAInfo);
                }

                // With no controllers found, a message is shown. The grid is still set below, so
                // old results are replaced by an empty list.
                if (MAListInfo.Count <= 0)
                {
                    CFunctionManager.GetInstance().showMessageBox(YeResource.GetString("MESSAGE_SERCHMA_NOTFOUND"), MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                }

                // Dispatcher.Invoke runs SetMAList on the control's dispatcher thread, so the grid
                // is only changed there, whatever thread ShowProgressDlg runs SerchMA on.
                this.Dispatcher.Invoke(
                    new Action<List<MAInfo>>(SetMAList),
                    MAListInfo);
                
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// コントローラーのリストを設定
        /// </summary>
        /// <param name="in_MAInfoList">MAの情報</param>
        private void SetMAList(List<MAInfo> in_MAInfoList)
        {
            try
            {
                // Replaces the whole list. GetMA_IPAddress casts the selected grid item back to
                // MAInfo.
                uiDataGrid_MAInNetWork.ItemsSource = in_MAInfoList;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// MA_IPAddress設定
        /// </summary>
        /// <param name="in_strIPAddress">IPアドレス</param>
        public void SetMA_IPAddress(string in_strIPAddress)
        {
            try
            {
                // Lets a caller set the controller address in the label directly. Checking the
                // connect-history radio makes GetMA_IPAddress return that label.
                uiLabel_ConnectHistory.Text = in_strIPAddress;

                // 操作パネル接続を選択状態にする

                uiRadio_ConnectHistory.IsChecked = true;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// MA_IPAdress取得
        /// </summary>
        /// <returns>IPアドレス</returns>
        public string GetMA_IPAddress()
        {
            // The source depends on the radio button. Connect-history returns the label text,
            // which can be empty. Otherwise it returns the IP of the selected grid row, or null
            // when no row is selected.
            string ret = null;

            try
            {
                // IsChecked is a nullable bool, so only an explicit true takes the label branch.
                // False or null go to the grid.
                if (uiRadio_ConnectHistory.IsChecked == true)
                {
                    // 操作パネル接続を選択状態
                    ret = uiLabel_ConnectHistory.Text;
                }
                else
                {
                    if (uiDataGrid_MAInNetWork.SelectedItem == null)
                    {
                        ret = null;
                    }
                    else
                    {
                        // ネットワーク上を選択
                        MAInfo MAInfo = (MAInfo)uiDataGrid_MAInNetWork.SelectedItem;

                        // SelectedItem is cast to MAInfo, which holds for the list set by
                        // SetMAList.
                        ret = MAInfo.IPAddress;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        /// 入力値チェック
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        public bool CheckValue()
        {
            // Runs all eight field checks without stopping at the first failure, so every bad
            // field is painted red in one pass. Returns true when at least one check failed,
            // despite the 0/non-zero wording of the summary.
            int nErrorCnt = 0;

            try
            {
                #region ネットワークインタフェース情報
                // ネットワークアダプタ
                if (CheckValue_UseNWAdapter() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのIPアドレス
                if (CheckValue_PC_IPAddress() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのSubnetMask
                if (CheckValue_PC_SubnetMask() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのデフォルトゲートウェイ
                if (CheckValue_PC_DefaultGateway() == true)
                {
                    ++nErrorCnt;
                }
                #endregion

                #region ネットワーク設定
                // 操作パネルのIPアドレス
                if (CheckValue_MA_IPAddress() == true)
                {
                    ++nErrorCnt;
                }
                #endregion

                #region MA通信設定
                // 操作パネルを変更するIPアドレス
                if (CheckValue_MAChg_IPAddress() == true)
                {
                    ++nErrorCnt;
                }

                // 操作パネルを変更するSubnetMask
                if (CheckValue_MAChg_SubnetMask() == true)
                {
                    ++nErrorCnt;
                }

                // 操作パネルを変更するデフォルトゲートウェイ
                if (CheckValue_MAChg_DefaultGateway() == true)
                {
                    ++nErrorCnt;
                }
                #endregion
            }
            catch (System.Exception e)
            {
                CMAException.ThrowException(e);
            }

            // True means there is at least one error, which is the opposite of a "valid" flag.
            return nErrorCnt > 0;
        }

        /// <summary>
        /// MA検索の為の入力値チェック
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValueForFindMA()
        {
            // Uses the same convention as CheckValue (true means an error), limited to the four
            // PC-side checks.
            int nErrorCnt = 0;

            try
            {
                #region ネットワークインタフェース情報
                // ネットワークアダプタ
                if (CheckValue_UseNWAdapter() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのIPアドレス
                if (CheckValue_PC_IPAddress() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのSubnetMask
                if (CheckValue_PC_SubnetMask() == true)
                {
                    ++nErrorCnt;
                }

                // 自PCのデフォルトゲートウェイ
                if (CheckValue_PC_DefaultGateway() == true)
                {
                    ++nErrorCnt;
                }
                #endregion
            }
            catch (System.Exception e)
            {
                CMAException.ThrowException(e);
            }

            // For example, an unselected adapter plus a bad mask give nErrorCnt 2, and the method
            // returns true.
            return nErrorCnt > 0;
        }

        /// <summary>
        /// ネットワークアダプタ
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_UseNWAdapter()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // The first call records the untouched background before any red brush can replace
                // it. Later calls restore this saved brush.
                if (this.BackgroundBrush_UseNWAdapter == null)
                {
                    this.BackgroundBrush_UseNWAdapter = uiComboBox_UseNWAdapter.Background;
                }

                // Index 0 is the "undefined" entry, and -1 is no selection, so only a real adapter
                // passes.
                if (uiComboBox_UseNWAdapter.SelectedIndex > 0)
                {
                    uiComboBox_UseNWAdapter.Background = this.BackgroundBrush_UseNWAdapter;
                }
                else
                {
                    uiComboBox_UseNWAdapter.Background = new SolidColorBrush(Colors.Red);
                    ++nErrorCnt;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        #region 共通メソッド（IPAddress等）
        /// <summary>
        /// ネットワーク情報_自PCのIPアドレス
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_PC_IPAddress()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // The PC IP address must be valid for the current subnet mask and must differ from
                // the controller address.
                if (this.BackgroundBrush_PC_IPAddress == null)
                {
                    this.BackgroundBrush_PC_IPAddress = uiIPAddr_PC_IPAddress.Background;
                }

                // Passes the subnet mask field's address to IsValidIPAddress, so the PC address is
                // checked against the current mask value.
                bool bValid = uiIPAddr_PC_IPAddress.IsValidIPAddress(false, uiIPAddr_PC_SubnetMask.IPAddress);
                // Compares with whatever GetMA_IPAddress returns at this moment. In grid mode with
                // no row selected, that is null, and the comparison does not flag a clash.
                bool bSameMA = (GetMA_IPAddress() == uiIPAddr_PC_IPAddress.Text);

                // Either a bad address or a clash with the controller address paints the field red
                // and counts one error.
                if ((bValid == true) && (bSameMA == false))
                {
                    uiIPAddr_PC_IPAddress.Background = this.BackgroundBrush_PC_IPAddress;
                }
                else
                {
                    uiIPAddr_PC_IPAddress.Background = new SolidColorBrush(Colors.Red);
                    ++nErrorCnt;
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// ネットワーク情報_自PCのSubnetMask
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_PC_SubnetMask()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // A blank mask is allowed. The same rule applies to the other mask and gateway
                // checks.
                if (this.BackgroundBrush_PC_SubnetMask == null)
                {
                    this.BackgroundBrush_PC_SubnetMask = uiIPAddr_PC_SubnetMask.Background;
                }

                // A valid mask passes, and so does an empty field.
                if (uiIPAddr_PC_SubnetMask.Text == "" || uiIPAddr_PC_SubnetMask.IsValidSubnetMask() == true)
                {
                    if (uiIPAddr_PC_SubnetMask.Text == "0.0.0.0")
                    {
                        uiIPAddr_PC_SubnetMask.Text = "";
                    }

                    uiIPAddr_PC_SubnetMask.Background = this.BackgroundBrush_PC_SubnetMask;
                }
                else
                {
                    uiIPAddr_PC_SubnetMask.Background = new SolidColorBrush(Colors.Red);

                    ++nErrorCnt;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// ネットワーク情報_自PCのデフォルトゲートウェイ
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_PC_DefaultGateway()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // The gateway may be blank. When set, it is checked with IsValidIPAddress(true,
                // mask), while the PC address check passes false.
                if (this.BackgroundBrush_PC_DefaultGateway == null)
                {
                    this.BackgroundBrush_PC_DefaultGateway = uiIPAddr_PC_DefaultGateway.Background;
                }

                if(uiIPAddr_PC_DefaultGateway.Text == "" || uiIPAddr_PC_DefaultGateway.IsValidIPAddress(true, uiIPAddr_PC_SubnetMask.IPAddress))
                {
                    if (uiIPAddr_PC_DefaultGateway.Text == "0.0.0.0")
                    {
                        uiIPAddr_PC_DefaultGateway.Text = "";
                    }
                
                    uiIPAddr_PC_DefaultGateway.Background = this.BackgroundBrush_PC_DefaultGateway;
                }
                else
                {
                    uiIPAddr_PC_DefaultGateway.Background = new SolidColorBrush(Colors.Red);

                    ++nErrorCnt;
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// ネットワーク情報_操作パネルのIPアドレス
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_MA_IPAddress()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // Only checks that a controller address exists, from the label or from the
                // selected grid row.
                if (this.BackgroundBrush_MAInNetWork == null)
                {
                    this.BackgroundBrush_MAInNetWork = uiDataGrid_MAInNetWork.Background;
                }

                //IPAddressでチェック
                if (GetMA_IPAddress() != null && GetMA_IPAddress() != "")
                {
                    // A present address restores the grid's original background. A missing one
                    // only adds to the error count; IsCanOKClose then turns that case into the
                    // "specify controller" message.
                    uiDataGrid_MAInNetWork.Background = this.BackgroundBrush_MAInNetWork;
                }
                else
                {
                    // With the connect-history radio checked and an empty label, this branch is
                    // taken as well.
                    ++nErrorCnt;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// MA通信設定_操作パネルを変更するIPアドレス
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_MAChg_IPAddress()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // The change-address block is optional as a whole. It is skipped when the IP is
                // blank and the mask and gateway are blank or 0.0.0.0.
                if (this.BackgroundBrush_MAChg_IPAddress == null)
                {
                    this.BackgroundBrush_MAChg_IPAddress = uiIPAddr_MAChg_IPAddress.Background;
                }

                if (uiIPAddr_MAChg_IPAddress.Text == "" && (uiIPAddr_MAChg_SubnetMask.Text == "" || uiIPAddr_MAChg_SubnetMask.Text == "0.0.0.0") && (uiIPAddr_MAChg_DefaultGateway.Text == "" || uiIPAddr_MAChg_DefaultGateway.Text == "0.0.0.0"))
                {
                    uiIPAddr_MAChg_IPAddress.Background = this.BackgroundBrush_MAChg_IPAddress;
                }
                else
                {
                    // Once any of the three fields is set, the IP must be valid for the entered
                    // mask, using the same rule as the PC IP, minus the controller-clash test.
                    if(uiIPAddr_MAChg_IPAddress.IsValidIPAddress(false, uiIPAddr_MAChg_SubnetMask.IPAddress))
                    {
                        uiIPAddr_MAChg_IPAddress.Background = this.BackgroundBrush_MAChg_IPAddress;
                    }
                    else
                    {
                        uiIPAddr_MAChg_IPAddress.Background = new SolidColorBrush(Colors.Red);

                        ++nErrorCnt;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// MA通信設定_操作パネルを変更するSubnetMask
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_MAChg_SubnetMask()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // Uses the same blank-or-valid rule as the PC subnet mask, applied to the mask
                // meant for the controller.
                if (this.BackgroundBrush_MAChg_SubnetMask == null)
                {
                    this.BackgroundBrush_MAChg_SubnetMask = uiIPAddr_MAChg_SubnetMask.Background;
                }

                if (uiIPAddr_MAChg_SubnetMask.Text == "" || uiIPAddr_MAChg_SubnetMask.IsValidSubnetMask() == true)
                {
                    if (uiIPAddr_MAChg_SubnetMask.Text == "0.0.0.0")
                    {
                        uiIPAddr_MAChg_SubnetMask.Text = "";
                    }

                    uiIPAddr_MAChg_SubnetMask.Background = this.BackgroundBrush_MAChg_SubnetMask;
                }
                else
                {
                    uiIPAddr_MAChg_SubnetMask.Background = new SolidColorBrush(Colors.Red);

                    ++nErrorCnt;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }

        /// <summary>
        /// MA通信設定_操作パネルを変更するデフォルトゲートウェイ
        /// </summary>
        /// <returns>チェック結果[0:正常,0以上:エラー]</returns>
        private bool CheckValue_MAChg_DefaultGateway()
        {
            bool bRtn = false;
            int nErrorCnt = 0;

            try
            {
                // Uses the same blank-or-valid rule as the PC gateway, checked against the
                // change-address mask.
                if (this.BackgroundBrush_MAChg_DefaultGateway == null)
                {
                    this.BackgroundBrush_MAChg_DefaultGateway = uiIPAddr_MAChg_DefaultGateway.Background;
                }

                if (uiIPAddr_MAChg_DefaultGateway.Text == "" || uiIPAddr_MAChg_DefaultGateway.IsValidIPAddress(true, uiIPAddr_MAChg_SubnetMask.IPAddress))
                {
                    if (uiIPAddr_MAChg_DefaultGateway.Text == "0.0.0.0")
                    {
                        uiIPAddr_MAChg_DefaultGateway.Text = "";
                    }

                    uiIPAddr_MAChg_DefaultGateway.Background = this.BackgroundBrush_MAChg_DefaultGateway;
                }
                else
                {
                    uiIPAddr_MAChg_DefaultGateway.Background = new SolidColorBrush(Colors.Red);

                    ++nErrorCnt;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            bRtn = nErrorCnt > 0;

            return bRtn;
        }
        #endregion

        /// <summary>
        /// Takes no action. This page fills its fields from CData and the controller master during
        /// construction.
        /// </summary>
        public void SetPropertyData(object in_PropertyData)
        {
        }

        public bool IsCanOKClose()
        {
            // Returned only if an exception is passed to CMAException.ThrowException and control
            // gets past it.
            bool bRtn = false;

            try
            {
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // A failed validation keeps the dialog open. The red backgrounds set by the checks
                // show which fields are wrong.
                if (CheckValue() == true)
                {
                    // A missing controller address gets its own message. Any other failure gets
                    // the generic invalid-value message.
                    if(GetMA_IPAddress() == null || GetMA_IPAddress() == "")
                    {
                        System.Windows.MessageBox.Show(YeResource.GetString("MESSAGE_SPECIFY_CONTROLLER"),
                        App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"),
                            App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    // The dialog may close only when every check in CheckValue has passed.
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bRtn;
        }

        public void GetPropertyData(ref object io_PropertyData)
        {
            try
            {
                // The caller must pass a ConnectSetDlg.CSettingInfo, since any other type is
                // reported as PARAM_ERR. uiButton_SearchMA_Click also uses this method to collect
                // the current values.
                ConnectSetDlg.CSettingInfo SettingInfo = io_PropertyData as MAWorks.Presentation.PropertySetting.ConnectSetDlg.CSettingInfo;
                if (SettingInfo == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // Adapter is either a MAC address or an empty string for "undefined".
                SettingInfo.NetWorkAdapter = GetNetWorkAdapter();

                SettingInfo.PC_MAConnectionSetting.PC_IPAddress = uiIPAddr_PC_IPAddress.Text;
                SettingInfo.PC_MAConnectionSetting.PC_SubnetMask = uiIPAddr_PC_SubnetMask.Text;
                SettingInfo.PC_MAConnectionSetting.PC_DefaultGateway = uiIPAddr_PC_DefaultGateway.Text;
                // Follows the radio-button rule in GetMA_IPAddress, so it may be null when the
                // grid has no selected row.
                SettingInfo.PC_MAConnectionSetting.MA_IPAddress = GetMA_IPAddress();

                // Change-address fields are copied as shown, so a blank field is saved as an empty
                // string.
                SettingInfo.MAChg_IPAddress = uiIPAddr_MAChg_IPAddress.Text;
                SettingInfo.MAChg_SubnetMask = uiIPAddr_MAChg_SubnetMask.Text;
                SettingInfo.MAChg_DefaultGateway = uiIPAddr_MAChg_DefaultGateway.Text;


            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #region 構造体（検索用）
        /// <summary>
        /// MAの情報
        /// </summary>
        private struct MAInfo
        {
            //コントローラー名
            public string ControllerName
            { get; set; }

            //IPアドレス
            public string IPAddress
            { get; set; }
        }
        #endregion
    }
}
