/*
 * Lists the PC's network adapters in a combo box and returns the MAC address of the one the user
 * picks. The constructor fills the list through InitNetWorkAdapter. Each item is a TextBlock whose
 * text comes from CCommon.GetNetWorkAdapterString and whose Tag holds the adapter's MAC address.
 * The OK handler reads that Tag back into _MACAddress. If the list is empty or nothing usable is
 * selected, MACAddress keeps the empty string set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Function.Common;
using MAWorksProvider;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// ネットワークアダプター選択ダイアログ
    /// 接続に使用するネットワークアダプターを選択します。
    /// </summary>
    public partial class NetworkAdapterSelectDlg : Window
    {
        #region メンバ変数
        /// <summary>
        /// 選択されたネットワークアダプターのMACアドレス
        /// </summary>
        private string _MACAddress;
        #endregion

        #region プロパティ
        /// <summary>
        /// 選択されたネットワークアダプターのMACアドレス
        /// </summary>
        public string MACAddress
        {
            get
            {
                return this._MACAddress;
            }
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NetworkAdapterSelectDlg()
        {
            InitializeComponent();

            // Starting from an empty string means MACAddress never returns null, even when the
            // dialog closes with no adapter selected.
            this._MACAddress = "";
            this.InitNetWorkAdapter();
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// PCのネットワークアダプター一覧を表示し、先頭のアダプターを選択します。
        /// </summary>
        private void InitNetWorkAdapter()
        {
            List<CMAP_NetworkAdapterInfo> NWAdapterInfoList = new List<CMAP_NetworkAdapterInfo>();
            try
            {
                this.uiComboBox_UseNWAdapter.Items.Clear();

                // A provider error and a null list both fall back to an empty list, so the dialog
                // still opens, just with an empty combo box.
                if (CMAProvider.GetInstance().GetNetWorkAdapterList(ref NWAdapterInfoList) != MAPErrorCode.OK || NWAdapterInfoList == null)
                {
                    NWAdapterInfoList = new List<CMAP_NetworkAdapterInfo>();
                }

                // The list is sorted with the element type's default comparison before display,
                // and that order decides which adapter index 0 preselects.
                NWAdapterInfoList.Sort();

                foreach (CMAP_NetworkAdapterInfo NWAdapterInfo in NWAdapterInfoList)
                {
                    TextBlock Text = new TextBlock();
                    Text.Text = CCommon.GetNetWorkAdapterString(NWAdapterInfo);
                    Text.Tag = NWAdapterInfo.MacAddress;

                    this.uiComboBox_UseNWAdapter.Items.Add(Text);
                }

                if (this.uiComboBox_UseNWAdapter.Items.Count > 0)
                {
                    this.uiComboBox_UseNWAdapter.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// OKボタンクリック時のイベントハンドラ
        /// 選択されたアダプターのMACアドレスを確定してダイアログを閉じます。
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_e">イベント情報</param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                FrameworkElement fe = this.uiComboBox_UseNWAdapter.SelectedItem as FrameworkElement;
                // Only a selected FrameworkElement whose Tag is a string updates the address;
                // otherwise the previous value (initially empty) is kept and the dialog still
                // closes with true.
                if (fe != null && fe.Tag is string)
                {
                    this._MACAddress = fe.Tag as string;
                }

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion
    }
}
