/*
 * Property dialog for an output unit. It wraps OutputUnitDefDlgContent in the base dialog and
 * takes its size and position from the stored window settings.
 */
using System.Windows;
using System.Windows.Controls;

using MAWorks.Data;
using MAWorks.Function.Define;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.PropertySetting
{
	/// <summary>
	/// 出力ユニット定義ダイアログ
	/// </summary>
	public class OutputUnitDefDlg : PropertySettingDlg
	{
		public OutputUnitDefDlg()
			: base(new OutputUnitDefDlgContent())
		{
			//1. 各ダイアログの初期サイズ・初期位置の設定を反映させる
			DlgConfig = CData.GetInstance().Setting.WindowConfig.OutputUnitDefDlgConfig;
		}
	}
}
