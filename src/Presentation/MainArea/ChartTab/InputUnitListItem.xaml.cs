/*
 * Code-behind for one list row showing an input unit: a header with the unit name, High/Low status
 * names and a direct IO link contact icon, beside a signal chart. The row is the chart's parent,
 * so the chart's width, height, time scale, view window, signal counts and drive list come from
 * the owning UnitList and the unit definition. Edits made on the chart (insert, edit, remove,
 * select, comment, link, move, timer, scroll) are forwarded to UnitList tagged with this row's
 * unit type and unit number. Calls follow an order: the constructor wires the chart, InitItem
 * stores the owning list, and assigning a non-null UnitDef redraws header and chart. Pressing and
 * moving the mouse in the drag area drags the row itself, with DragStart and DragEnd raised around
 * the drop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// InputUnitListItem.xaml の相互作用ロジック
    /// </summary>
    public partial class InputUnitListItem : UserControl, IUnitListItem, IUnitListItemBase, SignalChart.ISignalChartParent
    {
        #region メンバ変数

        /// <summary>信号定義情報</summary>
        private CUnitDefBase _UnitDef;
        /// <summary>所属リスト</summary>
        private UnitList UnitList;

        /// <summary>
        /// Set by a left-button press in the drag area and cleared when a drag begins or the mouse
        /// leaves, so a drag needs a fresh press inside the area.
        /// </summary>
        private bool DragStart_MouseDown;
        /// <summary>
        /// Press position relative to this control; the move handler measures the drag threshold
        /// from it.
        /// </summary>
        private Point DragStart_MouseDownPos;

        #endregion

        #region プロパティ

        public CUnitDefBase UnitDef
        {
            get
            {
                return this._UnitDef;
            }

            set
            {
                // Assigning the same definition again returns early, so a repeat assignment does
                // not redraw.
                if (this._UnitDef == value)
                {
                    return;
                }

                this._UnitDef = value;

                // A null definition is stored but the display is left as it was, since
                // UpdateHeader would throw without an input definition.
                if (this._UnitDef == null)
                {
                    return;
                }

                // Redraws header and chart from the new definition; the chart-facing getters below
                // throw while UnitList is unset, so InitItem normally runs first.
                this.UpdateAll();
            }
        }

        private CInputUnitDef InputUnitDef
        {
            get
            {
                // Cast with as: a definition that is not an input unit gives null, and the getters
                // below then fail as if no definition were set.
                return this._UnitDef as CInputUnitDef;
            }
        }
        public UnitTypes UnitType
        {
            get
            {
                if (this.InputUnitDef == null)
                {
                    // Raised before the dereference, so a missing or non-input definition surfaces
                    // as an application error code instead of a null reference.
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.InputUnitDef.UnitType;
            }
        }

        public int UnitNo
        {
            get
            {
                if (this.InputUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.InputUnitDef.UnitNo;
            }
        }

        public int ChartPageNo
        {
            get
            {
                if (this.UnitList == null)
                {
                    // -1 marks a row with no owning list; DriveDataList passes it on to
                    // GetChartPageData.
                    return -1;
                }

                return this.UnitList.ChartPageNo;
            }
        }

        public bool DefaultSignal
        {
            get
            {
                // Input rows report false here unconditionally.
                return false;
            }
        }
        #region ISignalChartParent メンバ
        public double ChartWidth
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The chart gets the row width minus the header column; a 600-wide row with a 150
                // header leaves 450 for the chart.
                return this.UnitList.GetUnitListItemWidth() - this.uiHeaderAreaColDef.Width.Value;
            }
        }

        public double ChartHeight
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Passes this row so the list can return a height for this particular item.
                return this.UnitList.GetUnitListItemHight(this);
            }
        }

        public TimeScales TimeScale
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.TimeScale;
            }
        }

        public decimal ViewScale
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.ViewScale;
            }
        }

        public decimal ViewStartTime
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.ViewStartTime;
            }
        }
        //信号数を取得する
        public uint RegisteredSignalNum
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Counts are asked for by unit type (input units), not by this row's unit number.
                return this.UnitList.GetRegisteredDriveNum(UnitTypes.InputUnit);
            }
        }
        //信号数最大数を取得する
        public uint MaxSignalNum
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.GetMaxDriveNum(UnitTypes.InputUnit);
            }
        }
        //選択信号の開始Timeを取得する
        public decimal? SelectDriveStartTime
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                ChartPageInfo chartPageInfo;
                // ChartPageInfo is a struct declared without new; its fields are filled from this
                // row before it is passed, and UnitType and UnitNo throw if the definition is
                // missing.
                chartPageInfo.UnitType = this.UnitType;
                chartPageInfo.UnitNo = this.UnitNo;
                chartPageInfo.ChartPageNo = this.ChartPageNo;

                return this.UnitList.GetSelectDriveStartTime(chartPageInfo);
            }
        }

        public List<CDriveDataBase> DriveDataList
        {
            get
            {
                CChartPageData chartPageData = null;

                // The page lookup inside the condition runs only when the definition exists, so a
                // missing definition and a missing page end in the same error.
                if (this.InputUnitDef == null
                || (chartPageData = this.InputUnitDef.GetChartPageData(this.ChartPageNo)) == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return chartPageData.DriveList;
            }
        }
        #endregion
        #endregion

        #region イベント

        //ドラッグ&ドロップ動作通知イベント(Start)
        public event DragStartEventHandler DragStart;

        //ドラッグ&ドロップ動作通知イベント(End)
        public event DragEndEventHandler DragEnd;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputUnitListItem()
        {
            this.InitializeComponent();
            this._UnitDef = null;
            this.UnitList = null;
            // ChartParent is set before InitChart, so the chart has its parent from its first
            // initialization onward.
            this.uiSignalChart.ChartParent = this;
            this.uiSignalChart.InitChart();

            //リンク作成可能フラグを設定
            this.uiSignalChart.IsCanCreateLink = true;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="in_UnitList"></param>
        public void InitItem(UnitList in_UnitList)
        {
            try
            {
                // The stored list is dereferenced without null checks by the menu handlers and
                // forwarding methods below.
                this.UnitList = in_UnitList;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ヘッダー領域幅を調整
        /// </summary>
        /// <param name="in_dbWidth"></param>
        public void SetHeaderWidth(double in_dbWidth)
        {
            // ChartWidth and GetDrivePosition both read this column width, so changing it changes
            // the chart's width and horizontal offset.
            this.uiHeaderAreaColDef.Width = new GridLength(in_dbWidth);
        }

        /// <summary>
        /// ヘッダー全体情報更新
        /// </summary>
        public void UpdateHeader()
        {
            try
            {
                if (this.InputUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                //ユニット名設定
                this.uiLabel_UnitName.Text = this.InputUnitDef.UnitName;

                //状態名テキスト(High)設定
                this.uiLabel_HiName.Text = this.InputUnitDef.HiStatusName;
                //状態名テキスト(Low)設定
                this.uiLabel_LoName.Text = this.InputUnitDef.LoStatusName;
                //Contact図領域表示/非表示設定
                this.uiIconButton_AContact.Visibility = System.Windows.Visibility.Collapsed;
                this.uiIconButton_BContact.Visibility = System.Windows.Visibility.Collapsed;
                if (this.InputUnitDef.IsUseDirectIOLink)
                {
                    this.uiDLinkArea.Visibility = System.Windows.Visibility.Visible;

                    switch (this.InputUnitDef.DirectIOLinkType)
                    {
                        case DirectIOLinkType.AType:
                            this.uiIconButton_AContact.Visibility = System.Windows.Visibility.Visible;
                            break;

                        case DirectIOLinkType.BType:
                            this.uiIconButton_BContact.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }
                }
                else
                {
                    // With no direct IO link in use, the whole link area is hidden, icons
                    // included.
                    this.uiDLinkArea.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// チャート情報更新
        /// </summary>
        public void UpdateChart()
        {
            try
            {
                //コントロール更新
                this.uiSignalChart.UpdateChart();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 全体情報更新
        /// </summary>
        public void UpdateAll()
        {
            try
            {
                // Header first, then chart; an error in the header stops the chart redraw.
                this.UpdateHeader();
                this.UpdateChart();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 選択信号更新
        /// </summary>
        public void UpdateSelectDriveStatus()
        {
            try
            {
                this.uiSignalChart.UpdateSelectStatus();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void uiIconButton_Click(object sender, RoutedEventArgs e)
        {
            // A left click on the icon opens its context menu directly.
            this.uiIconButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void uiIconButtonMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                //ユニット追加可否状態により、メニュー活性・非活性状態更新
                this.uiMenuItem_Copy.IsEnabled = this.UnitList.IsCanAddUnit(UnitTypes.InputUnit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void uiMenuItem_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //信号部リスト編集動作呼び出し
                this.UnitList.EditInputUnit(this.InputUnitDef);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void uiMenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //信号部リスト複写動作呼び出し
                this.UnitList.CopyInputUnit(this.InputUnitDef);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void uiMenuItem_Del_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //信号部リスト削除動作呼び出し
                this.UnitList.RemoveInputUnit(this.InputUnitDef);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 信号挿入動作開始
        /// </summary>
        /// <param name="in_dcInsertTime"></param>
        public void InsertSignal(decimal in_dcInsertTime)
        {
            try
            {
                // The insert time is tagged with this row's unit type and number so the list can
                // find the target unit.
                this.UnitList.InsertSignal(this.UnitType, this.UnitNo, in_dcInsertTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 信号変更開始
        /// </summary>
        /// <param name="in_dcStartTime"></param>
        public void EditSignal(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.EditDriveDataStartTime(this.UnitType
                                                    , this.UnitNo
                                                    , in_dcStartTime
                                                    , null);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 信号削除開始
        /// </summary>
        /// <param name="in_dcStartTime"></param>
        public void RemoveSignal(decimal in_dcStartTime)
        {
            try
            {
                // The drive to remove is identified by unit type, unit number and its start time.
                this.UnitList.RemoveDriveData(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 信号選択開始
        /// </summary>
        /// <param name="in_dcStartTime"></param>
        public void SelectSignal(decimal in_dcStartTime)
        {
            try
            {
                // Selection is held by UnitList; SelectDriveStartTime reads it back for this row's
                // page.
                this.UnitList.SelectDriveData(this.UnitType
                                                    , this.UnitNo
                                                    , in_dcStartTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        public void EditSignalComment(decimal in_dcStartTime)
        {
            try
            {
                // The comment target is identified the same way as for select and remove.
                this.UnitList.EditDriveComment(this.UnitType
                                                    , this.UnitNo
                                                    , in_dcStartTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// リンク情報編集開始
        /// </summary>
        /// <param name="in_dcStartTime"></param>
        public void StartCreateLink(decimal in_dcStartTime)
        {
            try
            {
                // The link source is this row's unit at the given start time; the second argument
                // is null.
                CLinkCommandData linkCommandData = new CLinkCommandData(this.UnitType, this.UnitNo, in_dcStartTime);
                this.UnitList.StartCreateLink(linkCommandData, null);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 信号座標取得
        /// </summary>
        /// <param name="in_dcStartTime"></param>
        /// <param name="in_DriveTimeType"></param>
        /// <returns></returns>
        public Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            Point drivePosition = new Point();

            try
            {
                drivePosition = this.uiSignalChart.GetDrivePosition(in_dcStartTime, in_DriveTimeType);
                // Chart coordinates are shifted right by the header column so they are relative to
                // the whole row; x 40 with a 150 header becomes 190, and y is unchanged.
                drivePosition.Offset(this.uiHeaderAreaColDef.Width.Value, 0);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return drivePosition;
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="in_sender">イベント送信オブジェクト</param>
        /// <param name="in_e">イベント引数</param>
        private void DragStartArea_PreviewMouseLeftButtonDown(object in_sender, MouseButtonEventArgs in_e)
        {
            try
            {
                // Recorded relative to this control, matching the coordinates the move handler
                // reads.
                this.DragStart_MouseDownPos = in_e.GetPosition(this);
                this.DragStart_MouseDown = true;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="in_sender">イベント送信オブジェクト</param>
        /// <param name="in_e">イベント引数</param>
        private void DragStartArea_PreviewMouseMove(object in_sender, MouseEventArgs in_e)
        {
            DataObject data = null;

            try
            {
                if (in_e.LeftButton == MouseButtonState.Pressed)
                {
                    if (this.DragStart_MouseDown)
                    {
                        Point position = in_e.GetPosition(this);

                        // Five units of movement on either axis starts a drag: a press at (10,10)
                        // then a move to (14,15) starts one, while (14,14) does not.
                        if ((Math.Abs(position.X - this.DragStart_MouseDownPos.X) >= 5)
                          || (Math.Abs(position.Y - this.DragStart_MouseDownPos.Y) >= 5))
                        {
                            // Cleared before the drag so move events during or after it cannot
                            // start a second drag from the same press.
                            this.DragStart_MouseDown = false;

                            //ドラッグ開始通知
                            if (this.DragStart != null)
                            {
                                this.DragStart(this);
                            }

                            data = new DataObject();
                            // The payload is this row, stored under the IUnitListItem type key so
                            // a drop target can retrieve it by that type.
                            data.SetData(typeof(IUnitListItem), this);

                            //Drag動作開始
                            DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

                            //ドラッグ終了通知
                            if (this.DragEnd != null)
                            {
                                this.DragEnd(this);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="in_sender">イベント送信オブジェクト</param>
        /// <param name="in_e">イベント引数</param>
        private void DragStartArea_MouseLeave(object in_sender, MouseEventArgs in_e)
        {
            try
            {
                // Leaving the drag area cancels a pending press, so moving back in with the button
                // held does not start a drag.
                this.DragStart_MouseDown = false;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        public bool IsCanMoveSignal(decimal in_dcStartTime, decimal in_dcMovedStartTime)
        {
            bool isCanMove = false;

            try
            {
                // The list decides whether the drive at the first start time may move to the
                // second.
                isCanMove = this.UnitList.IsCanMoveDrive(this.UnitType
                                                    , this.UnitNo
                                                    , in_dcStartTime
                                                    , in_dcMovedStartTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return isCanMove;
        }

        public void EditSignalStartTime(decimal in_dcStartTime, decimal in_dcDefaultStartTime)
        {
            try
            {
                this.UnitList.EditDriveDataStartTime(this.UnitType
                                                , this.UnitNo
                                                , in_dcStartTime
                                                , in_dcDefaultStartTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        public void EditTimer(CLinkCommandData in_SrcLinkCommandData, decimal in_dcStartTime, decimal in_dcDistance)
        {
            try
            {
                // The destination is this row's unit at the given start time; source and distance
                // come from the caller unchanged.
                CLinkCommandData destLinkCommandData = new CLinkCommandData();
                destLinkCommandData.UnitType = this.UnitType;
                destLinkCommandData.UnitNo = this.UnitNo;
                destLinkCommandData.StartTime = in_dcStartTime;
                this.UnitList.EditLinkTimer(in_SrcLinkCommandData, destLinkCommandData, in_dcDistance);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 指定量時刻を戻る
        /// </summary>
        /// <param name="in_ScrollMovement"></param>
        public void ScrollTime_Left(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                // The view start time is held by UnitList (ViewStartTime reads it), so scrolling
                // is done there.
                this.UnitList.ScrollTime_Left(in_ScrollMovement);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 指定量時刻を進む
        /// </summary>
        /// <param name="in_ScrollMovement"></param>
        public void ScrollTime_Right(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                this.UnitList.ScrollTime_Right(in_ScrollMovement);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 中央線座標を取得
        /// </summary>
        /// <param name="in_dcTime"></param>
        /// <returns></returns>
        public double GetCenterLineYPosition(decimal in_dcTime)
        {
            double yPos = 0;

            try
            {
                // No header offset is added here: the header column lies beside the chart, so only
                // x positions need shifting.
                yPos = this.uiSignalChart.GetCenterLineYPosition(in_dcTime);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return yPos;
        }

        /// <summary>
        /// 信号プレビュー表示操作を行う
        /// </summary>
        /// <param name="in_DriveData"></param>
        /// <param name="in_bBold"></param>
        /// <param name="in_bBoldIsSelect"></param>

        public void ShowDrivePreview(CDriveDataBase in_DriveData, Boolean in_bBold, Boolean in_bBoldIsSelect = false)
        {
            try
            {
                // Only CSignalData is accepted; other drive data types are rejected with PARAM_ERR
                // before the chart is called.
                if (!(in_DriveData is CSignalData))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                this.uiSignalChart.ShowSignalPreview(in_DriveData as CSignalData, in_bBold, in_bBoldIsSelect);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 信号プレビュー非表示操作を行う
        /// </summary>
        public void HideDrivePreview()
        {
            try
            {
                this.uiSignalChart.HideSignalPreview();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion
    }
}
