/*
 * Shows a CConfig object's settings on a property-dialog page and writes the user's choices back
 * into it. The host calls SetPropertyData to set the radio buttons and check boxes, IsCanOKClose
 * when OK is pressed, and GetPropertyData to copy the controls into a CConfig. The controls are
 * the only state shared between these calls. SetPropertyData and GetPropertyData pass a missing or
 * non-CConfig argument to CMAException with PARAM_ERR, and all three methods hand any caught
 * exception to CMAException.ThrowException.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Function.Define;

namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// ConfigDlgContent.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigDlgContent : UserControl, IPropertySettingDlgContent
    {
        public String PropertyTitle
        {
            get { return MAWorks.Resources.YeResource.CONFIG; }
        }

        public Panel PropertyPanel
        {
            get { return this.uiPropertyPanel; }
        }

        public HelpViewerType HelpType
        {
            get { return HelpViewerType.ConfigDlg; }
        }

        public ConfigDlgContent()
        {
            InitializeComponent();
        }

        public bool CheckValue()
        {
            int nInvalidCount = 0;
            return nInvalidCount > 0;
        }

        // マルチプロパティ設定ダイアログ内のプロパティ設定用コントロールにデータをセット
        // 引数：in_PropertyData .. プロパティダイアログに表示する情報のオブジェクト
        public void SetPropertyData(Object in_PropertyData)
        {
            try
            {
                CConfig objConfig = in_PropertyData as CConfig;
                if (objConfig == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                // Only Standard and Professional select a button; any other EditMode value leaves
                // both radio buttons as they were.
                switch (objConfig.EditMode)
                {
                    case EditModes.Standard:
                        this.uiEditMode_Standard.IsChecked = true;
                        break;

                    case EditModes.Professional:
                        this.uiEditMode_Professional.IsChecked = true;
                        break;
                }

                // A cycle value equal to none of the three CCommonDef constants sets no button
                // here; GetPropertyData then stores Normal unless Short or Long was already
                // checked.
                if (objConfig.MASideCheckCycle == CCommonDef.Config_MASideCheckCycle_Short) this.uiUpdateCycle_Short.IsChecked = true;
                else if (objConfig.MASideCheckCycle == CCommonDef.Config_MASideCheckCycle_Normal) this.uiUpdateCycle_Normal.IsChecked = true;
                else if (objConfig.MASideCheckCycle == CCommonDef.Config_MASideCheckCycle_Long) this.uiUpdateCycle_Long.IsChecked = true;
                this.uiShowPreCycleTime.IsChecked = objConfig.ShowPreCycleTime;
                this.uiAnnounceStopKey.IsChecked = objConfig.AnnounceStopKey;
                this.uiAnnounceChangeNtWkProperty.IsChecked = objConfig.AnnounceChangeNetwork;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        // OKボタンが押された際にクローズして良いかどうかを判定する
        public bool IsCanOKClose()
        {
            // Stays false when CheckValue reports invalid input, so the dialog is kept open after
            // the warning.
            bool bReturn = false;
            try
            {
                // データチェック
                if (this.CheckValue())
                {
                    MessageBox.Show(MAWorks.Resources.YeResource.GetString("MESSAGE_INVALID_VALUE"),
                        App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return bReturn;
                }

                bReturn = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bReturn;

        }

        // プロパティ設定用コントロールから情報を読み込み、引数のオブジェクトに格納
        // 引数： io_PropertyData  .. 格納するプロパティ情報のオブジェクト
        public void GetPropertyData(ref Object io_PropertyData)
        {
            try
            {
                CConfig objConfig = io_PropertyData as CConfig;
                if (objConfig == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                // IsChecked is a nullable bool, so a null (indeterminate) state counts as checked
                // here; any state other than Standard checked is stored as Professional.
                if (this.uiEditMode_Standard.IsChecked != false)
                {
                    objConfig.EditMode = EditModes.Standard;
                }
                else
                {
                    objConfig.EditMode = EditModes.Professional;
                }
                // Short is tested before Long, and Normal is the fallback, so Normal is stored
                // even when no cycle button is checked.
                if (this.uiUpdateCycle_Short.IsChecked != false)
                {
                    objConfig.MASideCheckCycle = CCommonDef.Config_MASideCheckCycle_Short;
                }
                else if (this.uiUpdateCycle_Long.IsChecked != false)
                {
                    objConfig.MASideCheckCycle = CCommonDef.Config_MASideCheckCycle_Long;
                }
                else
                {
                    objConfig.MASideCheckCycle = CCommonDef.Config_MASideCheckCycle_Normal;
                }
                // .Value throws InvalidOperationException if a check box is indeterminate (null);
                // the catch below hands that to CMAException.ThrowException.
                objConfig.ShowPreCycleTime = this.uiShowPreCycleTime.IsChecked.Value;
                objConfig.AnnounceStopKey = this.uiAnnounceStopKey.IsChecked.Value;
                objConfig.AnnounceChangeNetwork = this.uiAnnounceChangeNtWkProperty.IsChecked.Value;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
    }
}
