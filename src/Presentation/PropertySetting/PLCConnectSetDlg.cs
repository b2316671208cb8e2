/*
 * Dialog for editing the project's communication settings: it loads them from the shared data
 * singleton when built and, on a confirmed close, passes the same settings object back to
 * GetPropertyData.
 */
using System;

using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.PropertySetting
{
    public class PLCConnectSetDlg : PropertySettingDlg
    {
        public PLCConnectSetDlg() : base(new PLCConnectSetDlgContent())
        {
            DlgConfig = CData.GetInstance().Setting.WindowConfig.PLCCommunicationSettingDlgCongig;

            SetPropertyData(CData.GetInstance().ProjectData.CommunicationSetting);
        }

        #region 親クラスで宣言しているメソッドの再定義

        protected override void OnWindowClosing()
        {
            try
            {
                object data;
                // Only DialogResult true reads values back; false or null leaves the settings as
                // they were.
                if (DialogResult == true)
                {
                    data = CData.GetInstance().ProjectData.CommunicationSetting;
                    GetPropertyData(ref data);
                }
            }
            catch (Exception e)
            {
                // Errors are passed to CMAException.ThrowException instead of being handled here.
                CMAException.ThrowException(e);
            }
        }
        #endregion
    }
}
