/*
 * A WPF dialog that shows a network adapter's backed-up settings next to its most recent settings
 * and lets the user choose whether to restore the backup. The caller passes both sets of settings
 * to SetNetworkAdapterInfo, which checks that they belong to the same adapter and looks up the
 * adapter's name through the provider singleton. It then shows or hides label groups for static,
 * DHCP or absent settings. The OK button closes the dialog with a true result, and IsRestor reads
 * or sets the chosen radio button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.Dialogs
{
	/// <summary>
	/// ExitApp_NtAdDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class ExitApp_NtAdDlg : Window
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ExitApp_NtAdDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ネットワーク情報をセットする
		/// </summary>
		/// <param name="in_BackNetworkAdpterInfo">Back側ネットワーク設定情報</param>
		/// <param name="in_LastNetworkAdpterInfo">直近側ネットワーク設定情報</param>
		public void SetNetworkAdapterInfo(NetworkAdpterInfo in_BackNetworkAdpterInfo, Nullable<NetworkAdpterInfo> in_LastNetworkAdpterInfo)
		{
			try
			{
				//異常系チェック
				if(in_LastNetworkAdpterInfo != null && in_BackNetworkAdpterInfo.MacAddress != in_LastNetworkAdpterInfo.Value.MacAddress)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				//アダプタ名
				MAWorksProvider.CMAP_NetworkAdapterInfo LNetNetworkAdapter = null;
				// The adapter is resolved by the backup side's MAC. The result comes back through
				// the ref argument, which starts as null.
				MAWorksProvider.CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(in_BackNetworkAdpterInfo.MacAddress, ref LNetNetworkAdapter);
				uiLabel_NetworkAdapterName.Text = CCommon.GetNetWorkAdapterString(LNetNetworkAdapter);
				//ネットワーク情報
				//Back側
				if(!in_BackNetworkAdpterInfo.IsDHCP)
				{
					uiLabel_Back_IPAddress.Text		= ":" + in_BackNetworkAdpterInfo.IPAddress;
					uiLabel_Back_SubnetMask.Text	= ":" + in_BackNetworkAdpterInfo.Subnetmask;
					uiLabel_Back_DefaultGateway.Text = ":" + in_BackNetworkAdpterInfo.Defaultgateway;
					uiBackNetworkSettingInfo.Visibility = Visibility.Visible;
					uiLabel_Back_DHCP.Visibility		= Visibility.Collapsed;
				}
				else
				{
					// With DHCP, the address rows are hidden and only the DHCP label is shown.
					uiBackNetworkSettingInfo.Visibility = Visibility.Collapsed;
					uiLabel_Back_DHCP.Visibility		= Visibility.Visible;
				}
				//Last側
				if (in_LastNetworkAdpterInfo == null)
				{
					//直近側の情報が無い場合
					this.uiLastNetworkSettingInfo.Visibility		= Visibility.Collapsed;
					this.uiLabel_Last_DHCP.Visibility		= Visibility.Collapsed;
					this.uiLabel_Last_NotPreUseNWInfo.Visibility	= Visibility.Visible;
				}
				else if(!in_LastNetworkAdpterInfo.Value.IsDHCP)
				{
					uiLabel_Last_IPAddress.Text					= ":" + in_LastNetworkAdpterInfo.Value.IPAddress;
					uiLabel_Last_SubnetMask.Text				= ":" + in_LastNetworkAdpterInfo.Value.Subnetmask;
					uiLabel_Last_DefaultGateway.Text			= ":" + in_LastNetworkAdpterInfo.Value.Defaultgateway;
					uiLastNetworkSettingInfo.Visibility			= Visibility.Visible;
					this.uiLabel_Last_DHCP.Visibility		= Visibility.Collapsed;
					this.uiLabel_Last_NotPreUseNWInfo.Visibility	= Visibility.Collapsed;
				}
				else
				{
					this.uiLastNetworkSettingInfo.Visibility		= Visibility.Collapsed;
					this.uiLabel_Last_DHCP.Visibility 		= Visibility.Visible;
					this.uiLabel_Last_NotPreUseNWInfo.Visibility	= Visibility.Collapsed;
				}
			}
			catch (System.Exception LException)
			{
				CMAException.ThrowException(LException);
			}
		}

		/// <summary>
		/// OKボタン押下時のイベント
		/// </summary>
		/// <param name="in_sender"></param>
		/// <param name="in_e"></param>
		private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
		{
			try
			{

				// When the window was opened with ShowDialog, setting DialogResult ends the modal
				// loop and returns true to the caller.
				this.DialogResult = true;
				this.Close();
			}
			catch (System.Exception LException)
			{
				CMAException.ThrowException(LException);
			}
		}

		#region プロパティ

		/// <summary>
		/// バックアップ時のネットワーク情報に復元するかどうかを指定する
		/// </summary>
		public bool IsRestor
		{
			get { return this.uiRdBtn_RestorBackupInfo.IsChecked.Value; }
			set
			{
				// If the two radio buttons share a group, checking one clears the other. That is
				// why false is applied by checking the do-not-restore button rather than
				// unchecking the restore one.
				if (value)
				{
					this.uiRdBtn_RestorBackupInfo.IsChecked = true;
				}
				else
				{
					this.uiRdBtn_NotRestor.IsChecked = true;
				}
			}
		}
		#endregion
	}
}
