/*
 * Edits an output unit definition. SetPropertyData loads a COutputUnitDef into the text boxes and
 * records the link source and whether any signals exist. IsCanOKClose checks the entries and asks
 * for confirmation where needed. GetPropertyData writes the edited values back into a
 * COutputUnitDef. Calls are expected in that order, because IsCanOKClose relies on UnitNo,
 * DirectLinkSrcUnitName and IsExistSignal set by SetPropertyData. Empty fields are painted red and
 * get their first background back once filled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MAWorks.Data;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using MAWorks.Resources;

namespace MAWorks.Presentation.PropertySetting
{
	/// <summary>
	/// OutputUnitDefDlgContent.xaml の相互作用ロジック
	/// </summary>
	public partial class OutputUnitDefDlgContent : UserControl, IPropertySettingDlgContent
	{
		/// <summary>
		/// Set from the loaded data and passed with the entered name to IsUsedUnitName in
		/// IsCanOKClose.
		/// </summary>
		private int UnitNo;
		/// <summary>
		/// Name of the input unit that links to this output unit. It stays null when no project is
		/// loaded, when the lookup returns -1, or when that unit's definition is not found. A
		/// non-null value makes IsCanOKClose ask before unlinking.
		/// </summary>
		private String DirectLinkSrcUnitName;
		/// <summary>
		/// Set true once any chart page of the loaded unit has an entry in its DriveList. While the
		/// link checkbox is on, this blocks OK.
		/// </summary>
		private bool IsExistSignal;
		/// <summary>
		/// Each brush caches a text box's first background before it is painted red, so a later
		/// valid check can restore it.
		/// </summary>
		private Brush BackgroundBrush_UnitName;
		private Brush BackgroundBrush_HiStatusName;
		private Brush BackgroundBrush_LoStatusName;

		/// <summary>
		/// プロパティダイアログ タイトル
		/// </summary>
		public String PropertyTitle
		{
			get
			{
				return YeResource.GetString("OUTPUTUNITDEF");
			}
		}

		/// <summary>
		/// プロパティ 各行パネル
		/// </summary>
		public Panel PropertyPanel
		{
			get
			{
				return uiPropertyPanel;
			}
		}

		/// <summary>
		/// ヘルプタイプ
		/// </summary>
		public HelpViewerType HelpType
		{
			get
			{
				return HelpViewerType.OutputUnitDefDlg;
			}
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public OutputUnitDefDlgContent()
		{
			// このメソッド呼び出しは、デザイナーで必要です。
			InitializeComponent();

			// The direct-link controls are shown only when the Professional status is on, and are
			// collapsed otherwise.
			if (CFunctionManager.GetInstance().GetStatus(StatusValue.Professional) == false)
			{
				uiDirectLinkParent.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				uiDirectLinkParent.Visibility = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// プロパティの項目値を検査する
		/// </summary>
		/// <returns></returns>
		public bool CheckValue()
		{
			// Returns true when at least one field is empty. All three checks always run, so every
			// empty box turns red at once. For example, a name "A" with both status names empty
			// gives a count of 2 and returns true.
			int nErrorCount = 0;

			try
			{
				if (this.CheckValue_UnitName() == true)
				{
					nErrorCount++;
				}

				if (this.CheckValue_HiStatusName() == true)
				{
					nErrorCount++;
				}

				if (this.CheckValue_LoStatusName() == true)
				{
					nErrorCount++;
				}

			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return (nErrorCount > 0) ? true : false;
		}

		private bool CheckValue_UnitName()
		{
			bool bRes = false;

			try
			{
				if (BackgroundBrush_UnitName == null)
				{
					BackgroundBrush_UnitName = uiTextBox_UnitName.Background;
				}
				// Only length is tested, so text of a single space counts as filled.
				if (uiTextBox_UnitName.Text.Length > 0)
				{
					uiTextBox_UnitName.Background = BackgroundBrush_UnitName;
				}
				else
				{
					// The red brush replaces the background until a later check finds text and
					// puts the cached brush back.
					uiTextBox_UnitName.Background = new SolidColorBrush(Colors.Red);
					bRes = true;
				}
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return bRes;
		}

		private bool CheckValue_HiStatusName()
		{
			bool bRes = false;

			try
			{
				if (BackgroundBrush_HiStatusName == null)
				{
					BackgroundBrush_HiStatusName = uiTextBox_HiStatusName.Background;
				}
				if (uiTextBox_HiStatusName.Text.Length > 0)
				{
					uiTextBox_HiStatusName.Background = BackgroundBrush_HiStatusName;
				}
				else
				{
					uiTextBox_HiStatusName.Background = new SolidColorBrush(Colors.Red);
					bRes = true;
				}
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return bRes;
		}

		private bool CheckValue_LoStatusName()
		{
			bool bRes = false;

			try
			{
				if (BackgroundBrush_LoStatusName == null)
				{
					BackgroundBrush_LoStatusName = uiTextBox_LoStatusName.Background;
				}
				if (uiTextBox_LoStatusName.Text.Length > 0)
				{
					uiTextBox_LoStatusName.Background = BackgroundBrush_LoStatusName;
				}
				else
				{
					uiTextBox_LoStatusName.Background = new SolidColorBrush(Colors.Red);
					bRes = true;
				}
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return bRes;
		}

		/// <summary>
		/// プロパティ設定
		/// </summary>
		/// <param name="in_PropertyData"></param>
		public void SetPropertyData(Object in_PropertyData)
		{
			try
			{
				// The as cast yields null for an object of another type, which is then reported as
				// PARAM_ERR.
				COutputUnitDef PropertyData = in_PropertyData as COutputUnitDef;
				if (PropertyData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				uiTextBox_UnitName.Text = PropertyData.UnitName;
				UnitNo = PropertyData.UnitNo;
				uiTextBox_HiStatusName.Text = PropertyData.HiStatusName;
				uiTextBox_LoStatusName.Text = PropertyData.LoStatusName;
				uiCheckBox_UseDirectIOLink.IsChecked = PropertyData.IsUseDirectIOLink;

				if (CData.GetInstance().ProjectData != null)
				{
					// 入力ユニットからリンクしているか
					int nSrcUnitNo = CData.GetInstance().ProjectData.ChartDef.GetDirectIOLinkSrcUnitNo(PropertyData.UnitNo);
					// -1 means no input unit links to this output unit, so the source name stays
					// unset.
					if (nSrcUnitNo != -1)
					{
						CUnitDefBase SrcUnitDef = CData.GetInstance().ProjectData.ChartDef.GetUnitDef(UnitTypes.InputUnit, nSrcUnitNo);
						if (SrcUnitDef != null)
						{
							DirectLinkSrcUnitName = SrcUnitDef.UnitName;
						}
					}
				}

				// 出力ユニットの信号があるか？
				foreach (CChartPageData page in PropertyData.ChartPageList)
				{
					// Stops at the first page that has any drive entries, since one is enough to
					// mark signals as present.
					if (page.DriveList.Count > 0)
					{
						IsExistSignal = true;
						break;
					}
				}
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}

		/// <summary>
		/// プロパティ設定
		/// </summary>
		/// <returns>設定結果 (true) OK (false) キャンセル</returns>
		public bool IsCanOKClose()
		{
			// Stays false on every early return. It becomes true only after every check passes:
			// empty fields, duplicate name, link-with-signals, then the unlink confirmation.
			bool bIsOK = false;

			try
			{
				// プロジェクトが存在しない
				if (CData.GetInstance().ProjectData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// 入力チェック
				if (CheckValue())
				{
					// Reached when CheckValue has found an empty field, which is already painted
					// red.
					MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
					return bIsOK;
				}

				// ユニット名重複
				if (CData.GetInstance().ProjectData.ChartDef.IsUsedUnitName(uiTextBox_UnitName.Text, UnitTypes.OutputUnit, UnitNo))
				{
					// {0} in the message is filled with the entered unit name.
					MessageBox.Show(String.Format(YeResource.GetString("MESSAGE_UNITNAME_OVERLAP"), uiTextBox_UnitName.Text), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
					return bIsOK;
				}

				// 直結タイムチャート連携編集可がONで、タイムチャート信号が存在する場合
				if (((bool)uiCheckBox_UseDirectIOLink.IsChecked) &&
					(IsExistSignal == true))
				{
					// 直結タイムチャートに存在する出力信号をリンクさせる場合はオフにしてください。
					MessageBox.Show(String.Format(YeResource.GetString("MESSAGE_DIRECTIOLINK_ISEXISTSIGNAL"), uiTextBox_UnitName.Text), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
					// Turning the link on is refused while the unit already has chart signals.
					return bIsOK;
				}

				// 直結タイムチャート連携編集可能をオフにしたとき、連携中であることをお知らせして確認
				if (((bool)uiCheckBox_UseDirectIOLink.IsChecked == false) &&
					(DirectLinkSrcUnitName != null))
				{
					// {0} is the unit name and {1} the linking input unit's name. Any answer other
					// than OK keeps the dialog open.
					if (MessageBox.Show(String.Format(YeResource.GetString("MESSAGE_DIRECTIOLINK_UNLINK"), uiTextBox_UnitName.Text, DirectLinkSrcUnitName), App.GetTitle(), MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
					{
						return bIsOK;
					}
				}

				// プロパティ値の設定
				bIsOK = true;
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return bIsOK;
		}

		/// <summary>
		/// プロパティ設定
		/// </summary>
		/// <param name="io_PropertyData">プロパティ</param>
		public void GetPropertyData(ref Object io_PropertyData)
		{
			try
			{
				// Writes into the object passed in. UnitNo is not written back.
				COutputUnitDef SetData = io_PropertyData as COutputUnitDef;
				if (SetData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				SetData.UnitName = uiTextBox_UnitName.Text;
				SetData.HiStatusName = uiTextBox_HiStatusName.Text;
				SetData.LoStatusName = uiTextBox_LoStatusName.Text;
				// IsChecked is a nullable bool, so it is cast to bool here.
				SetData.IsUseDirectIOLink = (bool)uiCheckBox_UseDirectIOLink.IsChecked;
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}
	}
}
