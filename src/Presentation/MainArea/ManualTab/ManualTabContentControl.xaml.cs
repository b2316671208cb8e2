/*
 * Shows one axis-operation group for each servo unit of the open project's chart definition, in
 * unit-list order, headed by the unit name. Loaded subscribes once to the global project-change
 * events. The pre-change event detaches from the old chart definition and empties the panel, and
 * the post-change event attaches to the new one. While attached, adding, removing or changing a
 * servo unit, or reordering any units, rebuilds the whole list. _ChartDef always refers to the
 * definition whose events are subscribed, which is what lets SetChartDef unsubscribe correctly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.ManualTab
{
    /// <summary>
    /// 手動操作タブの内容
    /// 開いているプロジェクトのサーボユニットごとに軸操作(AxisOperation)を表示します。
    /// </summary>
    public partial class ManualTabContentControl : UserControl
    {
        #region メンバー変数
        /// <summary>
        /// Loaded時の初期化実行済みフラグ
        /// </summary>
        private bool _IsExecLoadedInit;

        /// <summary>
        /// イベントを登録しているチャート定義情報
        /// </summary>
        private CChartDef _ChartDef;
        #endregion

        #region メンバー関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ManualTabContentControl()
        {
            InitializeComponent();

            // The flag guards against repeated Loaded events. WPF raises Loaded again whenever the
            // control is re-added to a visual tree, for example when its tab is shown again, and
            // each time would otherwise subscribe the project events once more.
            this._IsExecLoadedInit = false;
            this._ChartDef = null;
        }

        /// <summary>
        /// チャート定義情報を設定し、軸操作一覧を作り直します。
        /// </summary>
        /// <param name="in_ChartDef">チャート定義情報(プロジェクトが無い場合はnull)</param>
        private void SetChartDef(CChartDef in_ChartDef)
        {
            try
            {
                // 前のチャート定義情報のイベントを解除
                if (this._ChartDef != null)
                {
                    // Unsubscribing before replacing _ChartDef keeps the old definition from
                    // calling back into this control and rebuilding the panel after a project
                    // switch.
                    this._ChartDef.AppendUnitDef -= this.ChartDef_UnitDefChanged;
                    this._ChartDef.RemovedUnitDef -= this.ChartDef_UnitDefChanged;
                    this._ChartDef.ModifyUnitDefInfo -= this.ChartDef_UnitDefChanged;
                    this._ChartDef.ModifyUnitRowNo -= this.ChartDef_ModifyUnitRowNo;
                }

                this._ChartDef = in_ChartDef;

                if (this._ChartDef != null)
                {
                    this._ChartDef.AppendUnitDef += this.ChartDef_UnitDefChanged;
                    this._ChartDef.RemovedUnitDef += this.ChartDef_UnitDefChanged;
                    this._ChartDef.ModifyUnitDefInfo += this.ChartDef_UnitDefChanged;
                    this._ChartDef.ModifyUnitRowNo += this.ChartDef_ModifyUnitRowNo;
                }

                // The list is rebuilt every time, including when the new definition is null, which
                // leaves the panel empty.
                this.MakeAxisOperationList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボユニット1つにつき1つの軸操作を、ユニットリストの並び順で作成します。
        /// 見出しはユニット名です。
        /// </summary>
        private void MakeAxisOperationList()
        {
            try
            {
                // The panel is cleared before the null checks, so a missing definition or unit
                // list results in an empty panel rather than stale axes.
                this.uiAxisOperationPanel.Children.Clear();

                if ((this._ChartDef == null) || (this._ChartDef.UnitDefList == null))
                {
                    return;
                }

                foreach (CUnitDefBase unitDef in this._ChartDef.UnitDefList)
                {
                    CServoUnitDef servoUnitDef = unitDef as CServoUnitDef;
                    if (servoUnitDef == null)
                    {
                        // Units of any other type are skipped and get no group.
                        continue;
                    }

                    // どの軸の操作かわかるよう、ユニット名を見出しにする
                    GroupBox axisGroup = new GroupBox();
                    axisGroup.Header = servoUnitDef.UnitName;
                    axisGroup.Margin = new Thickness(4);
                    // Each rebuild creates new AxisOperation controls from the unit definitions,
                    // so the previous controls and any state they held are discarded.
                    axisGroup.Content = new AxisOperation(servoUnitDef);

                    this.uiAxisOperationPanel.Children.Add(axisGroup);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// Loadedイベントハンドラ
        /// プロジェクトの変更通知を登録し、現在のプロジェクトの軸操作一覧を作成します。
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_e">イベント情報</param>
        private void ManualTabContentControl_Loaded(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                if (this._IsExecLoadedInit)
                {
                    return;
                }
                this._IsExecLoadedInit = true;

                CData.GetInstance().PreProjectDataChange += this.ManualTabContentControl_PreProjectDataChange;
                CData.GetInstance().ProjectDataChanged += this.ManualTabContentControl_ProjectDataChanged;

                // 手動操作タブはオンライン時のみ表示されるため、表示時点でプロジェクトは開かれている
                if (CData.GetInstance().ProjectData != null)
                {
                    // This builds the list for a project that is already open at load time,
                    // because the change events only report later switches.
                    this.SetChartDef(CData.GetInstance().ProjectData.ChartDef);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// プロジェクトデータ変更前通知
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_PrjData">変更前のプロジェクトデータ</param>
        private void ManualTabContentControl_PreProjectDataChange(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                // Detaching before the project changes means the old chart definition's events can
                // no longer rebuild the panel during the switch.
                this.SetChartDef(null);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// プロジェクトデータ変更後通知
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_PrjData">変更後のプロジェクトデータ</param>
        private void ManualTabContentControl_ProjectDataChanged(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                if (in_PrjData == null)
                {
                    // With a null project the panel stays as the pre-change handler emptied it.
                    return;
                }

                this.SetChartDef(in_PrjData.ChartDef);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ユニット定義の追加・削除・変更通知
        /// サーボユニットの場合は軸操作一覧を作り直します。
        /// </summary>
        /// <param name="in_nRowNo">行番号</param>
        /// <param name="in_UnitDef">追加・削除・変更したユニット定義</param>
        private void ChartDef_UnitDefChanged(int in_nRowNo, CUnitDefBase in_UnitDef)
        {
            try
            {
                // Changes to other kinds of unit are ignored, since only servo units appear in the
                // panel.
                if (in_UnitDef is CServoUnitDef)
                {
                    this.MakeAxisOperationList();
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ユニット並び順変更通知
        /// </summary>
        /// <param name="in_nOldUnitRowNo">変更前の行番号</param>
        /// <param name="in_nNewUnitRowNo">変更後の行番号</param>
        private void ChartDef_ModifyUnitRowNo(int in_nOldUnitRowNo, int in_nNewUnitRowNo)
        {
            try
            {
                // Reordering needs a full rebuild because groups are added in unit-list order; the
                // row numbers themselves are not used.
                this.MakeAxisOperationList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion
    }
}
