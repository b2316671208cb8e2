/*
 * This is the property dialog for an input unit: it hosts an InputUnitDefDlgContent and takes its
 * window configuration from the application settings.
 */
using System.Windows;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Data.Command;

namespace MAWorks.Presentation.PropertySetting
{
    public class InputUnitDefDlg : PropertySettingDlg
    {
        public InputUnitDefDlg() : base(new InputUnitDefDlgContent())
        {
            this.DlgConfig = CData.GetInstance().Setting.WindowConfig.InputUnitDefDlgConfig;
        }
    }
}
