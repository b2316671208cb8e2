/*
 * Hosts the chart tab's unit list and keeps it in step with application state. On first load it
 * subscribes to the function manager's status changes and to the data singleton's project-change
 * events. An Online status change toggles whether the unit list is editable. A project change
 * first clears the list's chart and then binds the list to the new project's chart definition at
 * page 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using MAWorks.Data;


namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// ChartTabContentControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartTabContentControl : UserControl
    {
        /// <summary>
        /// Guards the Loaded handler, which WPF can raise again whenever the control re-enters the
        /// visual tree; without it the handlers would be subscribed again on each load.
        /// </summary>
        private bool IsExecLoadedInit;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChartTabContentControl()
        {
            this.InitializeComponent();

            this.IsExecLoadedInit = false;
        }

        private void ChartTabContentControl_Loaded(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                if (this.IsExecLoadedInit)
                {
                    return;
                }
                this.IsExecLoadedInit = true;

                CFunctionManager.GetInstance().StatusChanged += this.ChartTabContentControl_StatusChanged;
                CData.GetInstance().PreProjectDataChange += this.ChartTabContentControl_PreProjectDataChange;
                CData.GetInstance().ProjectDataChanged += this.ChartTabContentControl_ProjectDataChanged;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartTabContentControl_StatusChanged(object in_Sender, int in_oldValue)
        {
            try
            {
                CFunctionManager FuncManager = CFunctionManager.GetInstance();

                // Acts only when CompareStatus, given the previous status value and the Online
                // flag, returns true; the current Online status then decides whether the list is
                // editable.
                if (FuncManager.CompareStatus(in_oldValue, (int)StatusValue.Online))
                {
                    if (FuncManager.GetStatus(StatusValue.Online))
                    {
                        // オンライン中の場合は、ユニット一覧を編集できないようにする。
                        uiUnitList.IsEditable = false;
                    }
                    else
                    {
                        uiUnitList.IsEditable = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartTabContentControl_PreProjectDataChange(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                if (in_PrjData == null)
                {
                    return;
                }

                // Before the switch, the list is detached with no chart and page -1; a null
                // incoming project skips this step.
                this.uiUnitList.SetChartInfo(null, -1);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartTabContentControl_ProjectDataChanged(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                if (in_PrjData == null)
                {
                    return;
                }

                // Binds the new ChartDef, starting at page 1.
                this.uiUnitList.SetChartInfo(in_PrjData.ChartDef, 1);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
    }
}
