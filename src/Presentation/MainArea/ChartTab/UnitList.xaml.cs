/*
 * Hosts one chart page as a vertical list of unit rows (servo, input and output) over a shared
 * time axis that can be scrolled and zoomed, and draws on top of it the link arrows between
 * drives, their timer belts and the hold, end and current-time lines. SetChartInfo detaches from
 * the previous CChartDef, rebuilds the rows and subscribes to the new chart's change events. Those
 * handlers either rebuild the rows (UpdateUnitList) or redraw them (UpdateCharts), which refreshes
 * the scrollbar, header, rows, links and lines in that order. Most user actions from keys, context
 * menus, row drags, splitters and dialogs become command objects passed to CUndoRedoManager.Regist
 * instead of changing the chart here, and the redraw is left to the handlers hooked up in
 * RegistEvents. UnitListItemList mirrors the grid rows in order, LinkArrowList is a reusable pool
 * of arrows, and a group of fields holds the state of link creation, row dragging and header
 * zooming between mouse events.
 */
#pragma warning disable 1591

namespace MAWorks.Presentation.MainArea.ChartTab
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using MAWorks.Function;
    using MAWorks.Function.Common;
    using MAWorks.Data;
    using MAWorks.Data.Command;
    using MAWorks.Function.Define;
    using System.Data;
    using MAWorks.Resources;
    using MAWorks.Presentation.MainArea.ChartTab.Lines;

    /// <summary>
    /// UnitList.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitList : UserControl
    {
        /// <summary>
        /// Pixel height of the timer belt, the band UpdateLinkArrowPosition draws just above a
        /// link's destination point, spanning from the source drive's end X to the destination
        /// drive's start X. The colour below fills the belts of the pooled arrows and the belt of
        /// the in-progress link arrow.
        /// </summary>
        private const double TimerBelt_Height = 10;
        private static readonly System.Windows.Media.Color TimerBelt_Color = System.Windows.Media.Color.FromRgb(200, 210, 242);

        /// <summary>
        /// Pixel margins that UpdateTimeScrollBar converts to time at the current scale. The left
        /// one becomes a negative scrollbar Minimum so time 0 can sit 50 px from the left edge. The
        /// right one is added to both upper limits so the end of the range stays 100 px clear of
        /// the right edge. The left one also sets how far behind the left edge the current time is
        /// placed while running.
        /// </summary>
        private const double BlankWidth_Left = 50;
        private const double BlankWidth_Right = 100;

        /// <summary>
        /// Margin used on both sides in fit mode: GetViewScale fits the chart cycle into the chart
        /// width minus twice this value, and GetViewStartTime starts the view at the negative time
        /// of this many pixels.
        /// </summary>
        private const double BlankWidth_Fit = 50;

        /// <summary>
        /// Page number of the chart shown; it is -1 until SetChartInfo runs. Selection, link and
        /// command objects are stamped with it or compared against it, so selections made on
        /// another page are ignored here.
        /// </summary>
        public int ChartPageNo
        {
            get;
            private set;
        }

        public bool IsEditable;

        /// <summary>
        /// Set by the first Loaded event. WPF can raise Loaded again when the control is
        /// re-attached to the visual tree. Without this flag the rows would be cleared again and
        /// the status, monitor, current-value and config handlers subscribed a second time, so each
        /// notification would run twice.
        /// </summary>
        private bool IsExecLoadedInit;

        /// <summary>
        /// One entry per unit row, in the same order as UnitDefList and as the first RowDefinitions
        /// of uiUnitListGrid. The index of an entry equals its Grid.Row, and GetDrivePosition and
        /// GetCenterLineYPosition rely on that order when they add up the heights of the rows above
        /// a unit.
        /// </summary>
        List<UnitListItemInfo> UnitListItemList;

        /// <summary>
        /// Unit definitions of the current chart in row order, or null when no chart is set;
        /// MakeUnitList hides the add row in that case and GetUnitDefNum reports 0.
        /// </summary>
        private List<CUnitDefBase> UnitDefList
        {
            get
            {
                if (ChartDef == null)
                {
                    return null;
                }

                return ChartDef.UnitDefList;
            }
        }

        /// <summary>
        /// Chart model this control shows and edits; it is null before SetChartInfo and after
        /// SetChartInfo(null). The private update paths test for null, but most public editing
        /// methods dereference it directly, so they may be called only once a chart is set.
        /// </summary>
        CChartDef ChartDef;

        /// <summary>
        /// Forced to sec_1 in fit mode and Unknown without a chart; see GetTimeScale.
        /// </summary>
        public TimeScales TimeScale
        {
            get
            {
                return this.GetTimeScale();
            }
        }

        /// <summary>
        /// Scale factor of the view; in fit mode it is recomputed from the current width on every
        /// read, so it changes when the control is resized.
        /// </summary>
        public decimal ViewScale
        {
            get
            {
                return GetViewScale();
            }
        }

        /// <summary>
        /// Time shown at the left edge of the chart area: the scrollbar value in normal mode, a
        /// fixed negative time in fit mode, and 0 without a chart.
        /// </summary>
        public decimal ViewStartTime
        {
            get
            {
                return GetViewStartTime();
            }
        }

        /// <summary>
        /// Converts the right edge of uiChartArea_Dummy, in pixels, to time with the current scale
        /// and start time. StartCreateLink uses it to refuse a source drive that starts after the
        /// visible range. Returns 0 without a chart.
        /// </summary>
        public decimal ViewEndTime
        {
            get
            {
                if (this.ChartDef == null)
                {
                    return 0.00m;
                }

                return CCommon.XPositionToTimeOnChart(
                    new ChartConfigInfo()
                    {
                        TimeScale = TimeScale,
                        ViewScale = ViewScale,
                        ViewStartTime = ViewStartTime,
                    },
                    this.uiChartArea_Dummy.ActualWidth);
            }
        }

        public decimal ChartMaxTime
        {
            get
            {
                return CCommonDef.Chart_Time_Max;
            }
        }

        /// <summary>
        /// End of the chart for callers: the chart cycle, or Chart_Time_Max when no chart is set.
        /// </summary>
        public decimal EndLineTime
        {
            get
            {
                if (this.ChartDef == null)
                {
                    return this.ChartMaxTime;
                }

                return this.ChartDef.ChartCycle;
            }
        }

        /// <summary>
        /// Current drive selection of the chart model, hidden while the chart is in fit mode.
        /// PreviewKeyDown and GetSelectDriveStartTime read this property, so in fit mode keyboard
        /// editing is off and no selected start time is reported.
        /// </summary>
        public SelectDriveInfo? SelectDriveInfo
        {
            get
            {
                if (this.ChartDef == null)
                {
                    return null;
                }

                if (this.ChartDef.IsFit) {
                    return null;
                }

                return this.ChartDef.SelectDriveInfo;
            }
        }

        /// <summary>
        /// Link counterpart of SelectDriveInfo, also null in fit mode, so UpdateLinkSelectStatus
        /// deselects every arrow while fit mode is on.
        /// </summary>
        public SelectLinkInfo? SelectLinkInfo
        {
            get
            {
                if (this.ChartDef == null)
                {
                    return null;
                }

                if (this.ChartDef.IsFit) {
                    return null;
                }

                return this.ChartDef.SelectLinkInfo;
            }
        }

        /// <summary>
        /// Actual pixel width of the chart column. Link clipping, line visibility, the scrollbar
        /// viewport and the fit-mode scale are measured against it, so before layout has run they
        /// use a stale width.
        /// </summary>
        public double ChartAreaWidth
        {
            get
            {
                return this.uiChartColumnDef.ActualWidth;
            }
        }

        /// <summary>
        /// Pool of arrow controls on uiLinkCanvas. UpdateLink grows or shrinks it to the number of
        /// links in view and then rewrites every arrow's endpoints, so an arrow object is not tied
        /// to a particular link between redraws.
        /// </summary>
        private List<LinkArrow> LinkArrowList;

        private bool _IsCreateLinkMode;

        /// <summary>
        /// Turning the mode on shows uiCreateLinkArea, the overlay that receives mouse moves and
        /// the click that finishes a link; turning it off collapses it. The early return keeps
        /// repeated assignments of the same value from touching the overlay.
        /// </summary>
        private bool IsCreateLinkMode
        {
            get
            {
                return this._IsCreateLinkMode;
            }
            set
            {
                if (this._IsCreateLinkMode == value)
                {
                    return;
                }

                this._IsCreateLinkMode = value;

                if (!this._IsCreateLinkMode)
                {
                    this.uiCreateLinkArea.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.uiCreateLinkArea.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 右クリックされた LinkArrow
        /// </summary>
        private Object ContextMenuParent;

        /// <summary>
        /// Stores a link selection in the chart model, or clears it when either end is null. Both
        /// ends are cloned because the arrow's endpoint objects are replaced on the next
        /// UpdateLink, and the stored selection keeps its own values for UpdateLinkSelectStatus to
        /// compare against.
        /// </summary>
        private void SelectLinkArrow(CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData)
        {
            try
            {
                if (   (in_SrcLinkCommandData != null)
                    && (in_DstLinkCommandData != null))
                {
                    SelectLinkInfo selLinkInfo = new SelectLinkInfo();
                    selLinkInfo.ChartPageNo = this.ChartPageNo;
                    selLinkInfo.SrcCommandData = in_SrcLinkCommandData.Clone();
                    selLinkInfo.DstCommandData = in_DstLinkCommandData.Clone();

                    this.ChartDef.SetSelectLinkInfo(selLinkInfo);
                }
                else
                {
                    this.ChartDef.SetSelectLinkInfo(null);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Direction the auto-scroll thread reads on each tick; StartAutoScrollThread keeps the
        /// running thread when asked for the same direction and replaces it otherwise.
        /// </summary>
        private AutoScrollDirections AutoScrollDirection;

        /// <summary>
        /// Background thread that scrolls the unit list while a row is dragged near the top or
        /// bottom edge; null when no auto-scroll runs. Each place that stops it aborts the thread
        /// and sets this back to null.
        /// </summary>
        private Thread AutoScrollThread;

        /// <summary>
        /// Screen position where a dragged row was dropped on the drag overlay. DragStart clears it
        /// and Drop sets it, so DragEnd treats null as a drag that ended elsewhere and does
        /// nothing.
        /// </summary>
        private Point? DropMousePosition;

        /// <summary>
        /// Destination of the link being re-attached, or null when a new link is drawn.
        /// StartCreateLink removes that link from the chart up front, and EndCreateLink's cancel
        /// and no-target paths, as well as a cancelled timer dialog in CreateLinkData, put it back
        /// with this value.
        /// </summary>
        private CLinkCommandData CreateLink_DstDriveData;

        /// <summary>
        /// Last timeline time reported while online; null offline. UpdateLines draws the time line
        /// only when it is set, and UnitList_CurrentValue compares the old value to detect a reset
        /// to zero.
        /// </summary>
        private decimal? CurrentValue;

        /// <summary>
        /// Time at which the end line is drawn, or null to hide it. SetChartInfo clears it, a cycle
        /// offset change sets it to the chart cycle, and UpdateLines overwrites it with the chart
        /// cycle while online.
        /// </summary>
        private decimal? EndLine_Pos;

        /// <summary>
        /// Scale configuration used by the previous UpdateTimeScrollBar run. A negative scroll
        /// value, inside the left blank, is converted through it to pixels and back with the new
        /// scale, so the blank keeps its pixel width when the zoom changes.
        /// </summary>
        private ChartConfigInfo? PreChartConfigInfo;

        /// <summary>
        /// Builds the XAML tree and puts every field in its no-chart state; unit rows appear after
        /// SetChartInfo.
        /// </summary>
        public UnitList()
        {
            try
            {
                this.InitializeComponent();
                this.IsExecLoadedInit = false;

                this.ChartDef = null;
                this.ChartPageNo = -1;

                this.UnitListItemList = new List<UnitListItemInfo>();

                this._IsCreateLinkMode = false;
                // The backing field is set directly and the overlay collapsed by hand, because the
                // setter returns early when the value does not change and would leave the
                // overlay's XAML visibility as it is.
                this.uiCreateLinkArea.Visibility = Visibility.Collapsed;

                // The in-progress arrow gets its own belt polygon declared in XAML, while pooled
                // arrows get new polygons in AddLinkArrow; both use the same fill.
                this.uiCreateProcLinkArrow.TimerPolygon = this.uiCreateProcTimerPolygon;
                this.uiCreateProcTimerPolygon.Fill = new System.Windows.Media.SolidColorBrush(TimerBelt_Color);

                this.LinkArrowList = new List<LinkArrow>();
                this.ContextMenuParent = null;

                this.AutoScrollThread = null;
                this.DropMousePosition = null;
                this.CreateLink_DstDriveData = null;
                this.CurrentValue = null;
                this.EndLine_Pos = null;

                // Both header columns share the header width. GetDrivePosition subtracts
                // uiHeaderColumnDef2's width from row-item coordinates, which include the header,
                // to get chart-area coordinates.
                this.uiHeaderColumnDef.Width = new GridLength(CCommonDef.Chart_ChartHeaderWidth);
                this.uiHeaderColumnDef2.Width = new GridLength(CCommonDef.Chart_ChartHeaderWidth);
                // The add row at the bottom of the list is wired to this control like the unit
                // rows built in MakeUnitList, and row drags use it as the target that means
                // "insert at the end".
                this.uiListItem_Add.InitItem(this);
                this.uiListItem_Add.SetHeaderWidth(CCommonDef.Chart_ChartHeaderWidth);

                this.uiTimeHeader.InitHeader(this);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Runs its body once per control: it clears any rows, then subscribes to the function
        /// manager's status, monitor and current-value events and to the config's ShowPreCycleTime
        /// change. The sources are singletons obtained through GetInstance, so one set of handlers
        /// per control instance is registered with them.
        /// </summary>
        private void UnitList_Loaded(object sender, EventArgs e)
        {
            try
            {
                if (this.IsExecLoadedInit)
                {
                    return;
                }
                this.IsExecLoadedInit = true;

                this.InitUnitList();

                CFunctionManager.GetInstance().StatusChanged
                    += new CFunctionManager.StatusChangedEventHandler(this.UnitList_StatusChanged);
                CFunctionManager.GetInstance().MonitorRequest
                    += new CFunctionManager.MonitorRequestEventHandler(this.UnitList_MonitorRequest);

                CFunctionManager.GetInstance().CurrentValue
                    += new CFunctionManager.CurrentValueEventHandler(this.UnitList_CurrentValue);

                CData.GetInstance().Setting.Config.ShowPreCycleTimeChanged
                    += new CConfig.ShowPreCycleTimeChangedEventHandler(this.Config_ShowPreCycleTimeChanged);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Reacts to a status change, where in_oldValue is the status before the change. The three
        /// tests are independent, so one change can pass several of them and redraw the charts more
        /// than once. The Running branch uses ChartDef without a null check, so a chart must be set
        /// when that test passes.
        /// </summary>
        private void UnitList_StatusChanged(object in_Sender, int in_oldValue)
        {
            try
            {
                CFunctionManager manager = CFunctionManager.GetInstance();

                if (manager.CompareStatus(in_oldValue, (int)StatusValue.Online))
                {
                    // 切断したらリストを初期位置に戻す
                    this.uiUnitListScrollViewer.ScrollToTop();
                    // The redraw after scrolling applies the new status, for example
                    // UpdateUnitListEnabled enabling or disabling the list and UpdateTimeScrollBar
                    // enabling the scrollbar.
                    this.UpdateCharts();
                }

                if (manager.CompareStatus(in_oldValue, (int)StatusValue.Running))
                {
                    // 実行開始したら 全体表示表示モードを解除し、オンライン中の時刻、信号状態をクリアする
                    this.ChartDef.SetSelectDriveInfo(null);
                    this.ChartDef.SetSelectLinkInfo(null);

                    this.UpdateCharts();

                    // The online panels are refreshed after the redraw; UpdateCurrentValueStatus
                    // may immediately move the scroll position when it replays the current value.
                    this.UpdateCurrentValueStatus();
                    this.UpdateOverrideStatus();
                }

                if (manager.CompareStatus(in_oldValue, (int)StatusValue.BreakWire))
                {
                    // コントローラから切断要求を受けた場合
                    this.UpdateCharts();
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Shows the time panel only while online. Offline it also hides the time line and clears
        /// CurrentValue, which stops UpdateLines from drawing it. Online it replays a current value
        /// of 0, so the labels read 0:00.00 until the next real value arrives, and the scroll is
        /// reset to the left blank when the last known value was non-zero or the controller is
        /// running.
        /// </summary>
        private void UpdateCurrentValueStatus()
        {
            try
            {
                if (!CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    this.uiCurrentValueArea.Visibility = Visibility.Collapsed;
                    this.uiTimeLine.Visibility = Visibility.Collapsed;
                    this.CurrentValue = null;
                }
                else
                {
                    this.uiCurrentValueArea.Visibility = Visibility.Visible;

                    // Online 中にタブを切り替えて戻ってきたら、時刻表示が null になっているので、ここで更新
                    this.UnitList_CurrentValue(0, 0);
                }

                if (!CData.GetInstance().Setting.Config.ShowPreCycleTime)
                {
                    // Hidden rather than collapsed, so the lap label keeps its space and the
                    // layout does not shift when the setting is toggled.
                    this.uiLabel_LapValue.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.uiLabel_LapValue.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Handler of the current-value event: formats the timeline time and the real time, stores
        /// the timeline time, moves the view while running and redraws the lines.
        /// </summary>
        private void UnitList_CurrentValue(decimal in_dcTimeLine, decimal in_dcTimeReal)
        {
            // Minutes without padding, then two-digit seconds and hundredths. Each part is found
            // by subtracting remainders, so the result truncates: 125.678 gives Min 2, Sec
            // (125.678 - 120 - 0.678) = 5 and hundredths (125.678 - 120 - 5 - 0.008) / 0.01 = 67,
            // shown as 2:05.67.
            const string TimeFormat = "{0,0:0}:{1,0:00}.{2,0:00}";

            try
            {
                // TimeLineの分秒を取得
                decimal Min = (in_dcTimeLine - in_dcTimeLine % 60) / 60;
                decimal Sec = (in_dcTimeLine - (Min * 60) - in_dcTimeLine % 1) / 1;
                decimal MSec = (in_dcTimeLine - (Min * 60) - (Sec * 1) - in_dcTimeLine % 0.01m) / 0.01m;

                // TimeLineの更新
                this.uiLabel_CurrentValue.Text = string.Format(TimeFormat, Min, Sec, MSec);

                // RealTimeの分秒を取得
                Min = (in_dcTimeReal - in_dcTimeReal % 60) / 60;
                Sec = (in_dcTimeReal - (Min * 60) - in_dcTimeReal % 1) / 1;
                MSec = (in_dcTimeReal - (Min * 60) - (Sec * 1) - in_dcTimeReal % 0.01m) / 0.01m;

                // Real Timeの更新
                this.uiLabel_LapValue.Text = string.Format(TimeFormat, Min, Sec, MSec);

                // 現在時刻更新
                decimal? befCurrentValue = this.CurrentValue;

                // current value を保存
                this.CurrentValue = in_dcTimeLine;

                // 実行中 または、 切り替えにより 0 に戻った場合、時刻を設定
                if (   CFunctionManager.GetInstance().GetStatus(StatusValue.Running)
                    || ((befCurrentValue != null) && (in_dcTimeLine == 0) && (befCurrentValue.Value != in_dcTimeLine)))
                {
                    // While running, or when the time has just dropped to zero from another value,
                    // the scrollbar is set so the current time sits BlankWidth_Left pixels from
                    // the left edge. preLength is the time width of 50 px at the current scale, so
                    // if 50 px equal 0.5 s, a time of 10 s scrolls to 9.5.
                    ChartConfigInfo confInfo = new ChartConfigInfo();
                    confInfo.TimeScale = this.TimeScale;
                    confInfo.ViewScale = this.ViewScale;
                    confInfo.ViewStartTime = 0;
                    double preLength = (double)CCommon.XPositionToTimeOnChart(confInfo, BlankWidth_Left);
                    this.uiTimeScrollBar.ForceSetValue((double)in_dcTimeLine - preLength);
                }

                // Lines are redrawn on every tick so the time line follows CurrentValue even when
                // the scroll position did not change.
                this.UpdateLines();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Re-runs the visibility logic so the lap label follows the new setting.
        /// </summary>
        private void Config_ShowPreCycleTimeChanged(bool in_bShowPreCycleTime)
        {
            try
            {
                this.UpdateCurrentValueStatus();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Offline the override panel is collapsed; online its text is emptied, and
        /// UnitList_MonitorRequest fills it when monitor data arrives.
        /// </summary>
        private void UpdateOverrideStatus()
        {
            try
            {
                if (!CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    this.uiOverrideArea.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.uiLabel_OverrideMon.Text = "";
                    
                    this.uiOverrideArea.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Reads the override value from the first row of the debug-drive monitor table and shows
        /// it through the OVERRIDE_MON_FORMAT resource string; a null or empty table leaves the
        /// label as it was. The column is unboxed straight to UInt16, so the table must store that
        /// exact type or the cast throws InvalidCastException.
        /// </summary>
        private void UnitList_MonitorRequest()
        {
            try
            {
                DataTable dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.DebugDrive, null);
                if (   (dt == null)
                    || (dt.Rows.Count <= 0))
                {
                    return;
                }
                UInt16 val = (UInt16)dt.Rows[0]["OverRideMon"];
                this.uiLabel_OverrideMon.Text = String.Format(
                    YeResource.GetString("OVERRIDE_MON_FORMAT"),
                    val.ToString());
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A size change alters the scrollbar viewport, the fit-mode scale and the visible time
        /// range, so the whole chart is redrawn.
        /// </summary>
        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // ウィンドウサイズ変更
                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Tears down every row built by MakeUnitList: drag handlers are detached, the item is
        /// disconnected from its unit definition, and its grid, splitter and RowDefinition are
        /// removed before the list is cleared. Removing RowDefinitions by reference leaves any
        /// other RowDefinitions of uiUnitListGrid in place; MakeUnitList inserts unit rows at the
        /// front, ahead of them.
        /// </summary>
        private void InitUnitList()
        {
            try
            {
                // Rowは前後で数を一致させるべき
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    // The handlers are removed because these item objects are discarded; the new
                    // items built by MakeUnitList subscribe again.
                    unitListItemInfo.UnitListItem.DragStart -= this.UnitListItem_DragStart;
                    unitListItemInfo.UnitListItem.DragEnd -= this.UnitListItem_DragEnd;
                    unitListItemInfo.UnitListItem.UnitDef = null;

                    // ここのリフレッシュ処理がないと
                    // this.UnitListItemList.Clear() のあとに
                    // 画面が更新できないので、必ず以下で Removeすること
                    this.uiUnitListGrid.Children.Remove(unitListItemInfo.ParentGrid);
                    // The splitter is a sibling of the row grid in uiUnitListGrid, not its child,
                    // so it is removed separately and its DragCompleted handler detached.
                    this.uiUnitListGrid.Children.Remove(unitListItemInfo.GridSplitter);
                    unitListItemInfo.GridSplitter.DragCompleted -= this.UnitListItem_GridSplitter_DragCompleted;
                    this.uiUnitListGrid.RowDefinitions.Remove(unitListItemInfo.RowDef);
                }
                this.UnitListItemList.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Hides the time header while there is no chart; UpdateTimeHeader shows it again once rows
        /// exist and fit mode is off.
        /// </summary>
        private void InitTimeHeader()
        {
            try
            {
                this.uiTimeHeader.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Subscribes to the fifteen change events of the current chart. The list must match
        /// UnRegistEvents entry for entry, since SetChartInfo relies on that method to stop the
        /// previous chart from calling into this control.
        /// </summary>
        private void RegistEvents()
        {
            try
            {
                if (this.ChartDef == null)
                {
                    return;
                }

                this.ChartDef.HoldTimesModified
                    += new CChartDef.ModifyHoldTimesEventHandler(this.ChartDef_HoldTimesModified);
                this.ChartDef.ChartCycleOffsetChanged
                    += new CChartDef.ChartCycleOffsetChangedEventHandler(this.ChartDef_ChartCycleOffsetChanged);

                this.ChartDef.AppendUnitDef
                    += new CChartDef.AppendUnitDefEventHandler(this.ChartDef_AppendUnitDef);
                this.ChartDef.ModifyUnitDefInfo
                    += new CChartDef.ModifyUnitDefInfoEventHandler(this.ChartDef_ModifyUnitDefInfo);
                this.ChartDef.RemovedUnitDef
                    += new CChartDef.RemoveUnitDefEventHandler(this.ChartDef_RemovedUnitDef);

                this.ChartDef.ScaleChanged
                    += new CChartDef.ScaleChangedEventHandler(this.ChartDef_ScaleChanged);

                this.ChartDef.SelectInfoChanged
                    += new CChartDef.SelectInfoChangedEventHandler(this.ChartDef_SelectInfoChanged);

                this.ChartDef.InsertedDriveData
                    += new CChartDef.InsertedDriveDataEventHandler(this.ChartDef_InsertedDriveData);
                this.ChartDef.ModifyDriveData
                    += new CChartDef.ModifyDriveDataEventHandler(this.ChartDef_ModifyDriveData);
                this.ChartDef.RemovedDriveData
                    += new CChartDef.RemovedDriveDataEventHandler(this.ChartDef_RemovedDriveData);

                this.ChartDef.CreatedLinkData
                    += new CChartDef.CreatedLinkDataEventHandler(this.ChartDef_CreatedLinkData);
                this.ChartDef.RemovedLinkData
                    += new CChartDef.RemovedLinkDataEventHandler(this.ChartDef_RemovedLinkData);

                this.ChartDef.ModifyUnitRowNo
                    += new CChartDef.ModifyUnitRowNoEventHandler(this.ChartDef_ModifyUnitRowNo);
                this.ChartDef.ModifyStartPosition
                    += new CChartDef.ModifyStartPositionEventHandler(this.ChartDef_ModifyStartPosition);

                this.ChartDef.IsFitChanged
                    += new CChartDef.IsFitChangedEventHandler(this.ChartDef_IsFitChanged);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Removes the handlers added by RegistEvents. A new delegate instance removes the earlier
        /// one because delegates compare equal when target and method match. It must run while
        /// ChartDef still refers to the old chart, which is why SetChartInfo calls it first.
        /// </summary>
        private void UnRegistEvents()
        {
            try
            {
                if (this.ChartDef == null)
                {
                    return;
                }

                this.ChartDef.HoldTimesModified
                    -= new CChartDef.ModifyHoldTimesEventHandler(this.ChartDef_HoldTimesModified);
                this.ChartDef.ChartCycleOffsetChanged
                    -= new CChartDef.ChartCycleOffsetChangedEventHandler(this.ChartDef_ChartCycleOffsetChanged);

                this.ChartDef.AppendUnitDef
                    -= new CChartDef.AppendUnitDefEventHandler(this.ChartDef_AppendUnitDef);
                this.ChartDef.ModifyUnitDefInfo
                    -= new CChartDef.ModifyUnitDefInfoEventHandler(this.ChartDef_ModifyUnitDefInfo);
                this.ChartDef.RemovedUnitDef
                    -= new CChartDef.RemoveUnitDefEventHandler(this.ChartDef_RemovedUnitDef);

                this.ChartDef.ScaleChanged
                    -= new CChartDef.ScaleChangedEventHandler(this.ChartDef_ScaleChanged);

                this.ChartDef.SelectInfoChanged
                    -= new CChartDef.SelectInfoChangedEventHandler(this.ChartDef_SelectInfoChanged);

                this.ChartDef.InsertedDriveData
                    -= new CChartDef.InsertedDriveDataEventHandler(this.ChartDef_InsertedDriveData);
                this.ChartDef.ModifyDriveData
                    -= new CChartDef.ModifyDriveDataEventHandler(this.ChartDef_ModifyDriveData);
                this.ChartDef.RemovedDriveData
                    -= new CChartDef.RemovedDriveDataEventHandler(this.ChartDef_RemovedDriveData);

                this.ChartDef.CreatedLinkData
                    -= new CChartDef.CreatedLinkDataEventHandler(this.ChartDef_CreatedLinkData);
                this.ChartDef.RemovedLinkData
                    -= new CChartDef.RemovedLinkDataEventHandler(this.ChartDef_RemovedLinkData);

                this.ChartDef.ModifyUnitRowNo
                    -= new CChartDef.ModifyUnitRowNoEventHandler(this.ChartDef_ModifyUnitRowNo);
                this.ChartDef.ModifyStartPosition
                    -= new CChartDef.ModifyStartPositionEventHandler(this.ChartDef_ModifyStartPosition);

                this.ChartDef.IsFitChanged
                    -= new CChartDef.IsFitChangedEventHandler(this.ChartDef_IsFitChanged);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A unit added, changed or removed rebuilds every row, because row count, order, type and
        /// height all come from UnitDefList.
        /// </summary>
        private void ChartDef_AppendUnitDef(int in_nRowNo, CUnitDefBase in_NewUnitDef)
        {
            try
            {
                this.UpdateUnitList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartDef_ModifyUnitDefInfo(int in_nRowNo, CUnitDefBase in_UnitDef)
        {
            try
            {
                this.UpdateUnitList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartDef_RemovedUnitDef(int in_nRowNo, CUnitDefBase in_UnitDef)
        {
            try
            {
                this.UpdateUnitList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A time scale or zoom change only redraws; UpdateTimeScrollBar recomputes the scroll
        /// range and step sizes for the new scale within that redraw.
        /// </summary>
        private void ChartDef_ScaleChanged(TimeScales in_TimeScale, decimal in_dcViewScale)
        {
            try
            {
                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Scrolling moves ViewStartTime, which every row and line position depends on, so the
        /// whole chart is redrawn. UpdateTimeScrollBar detaches this handler while it sets the
        /// range so its own changes do not come back here.
        /// </summary>
        private void uiTimeScrollBar_ValueChanged(object in_sender, RoutedPropertyChangedEventArgs<Double> in_e)
        {
            try
            {
                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Switches the control to another chart page. Events are unhooked while ChartDef still
        /// points at the old chart, and rows, header and online panels are reset before the new
        /// chart is stored. A null chart leaves the control empty and unsubscribed; otherwise the
        /// new chart's events are hooked and the rows built with in_bInit true, which moves the
        /// scrollbar to its minimum so time 0 is shown after the left blank.
        /// </summary>
        public void SetChartInfo(CChartDef in_ChartDef, int in_nChartPageNo)
        {
            try
            {
                this.UnRegistEvents();
                this.InitUnitList();
                this.InitTimeHeader();
                this.UpdateCurrentValueStatus();
                this.UpdateOverrideStatus();

                this.EndLine_Pos = null;

                this.ChartDef = in_ChartDef;
                this.ChartPageNo = in_nChartPageNo;

                if (this.ChartDef == null)
                {
                    return;
                }

                this.RegistEvents();

                this.UpdateUnitList(true);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Rebuilds one grid row per unit definition, in list order. Each row gets a cell grid
        /// holding a bottom border and the type-specific list item, a splitter in the same row for
        /// resizing, and a RowDefinition inserted at index Count so units occupy the first rows of
        /// uiUnitListGrid. A definition whose class does not match its UnitType raises PARAM_ERR,
        /// and an unhandled UnitType raises NG.
        /// </summary>
        public void MakeUnitList()
        {
            try
            {
                // 一旦UnitListをクリア
                this.InitUnitList();

                if (this.UnitDefList == null)
                {
                    this.uiListItemGrid_Add.Visibility = Visibility.Collapsed;
                    return;
                }
                this.uiListItemGrid_Add.Visibility = Visibility.Visible;

                foreach (CUnitDefBase unitDef in this.UnitDefList)
                {
                    Grid listItemGrid = new Grid();

                    GridSplitter gridSplitter = new GridSplitter();
                    Polyline borderLine = new Polyline();
                    IUnitListItem unitListItem = null;
                    UnitListItemInfo newUnitListItem = new UnitListItemInfo();
                    RowDefinition newRowDefinition = new RowDefinition();
                    // Default minimum row height; each handled unit type replaces it with its own
                    // constant.
                    decimal minRowHeight = 100;

                    // Rowを追加
                    listItemGrid.SetValue(Grid.RowProperty, this.UnitListItemList.Count);

                    // Polyline
                    borderLine.Stretch = Stretch.Fill;
                    // Two points stretched to fill the cell draw a horizontal line along the
                    // bottom edge whatever the row width, since Stretch.Fill scales the
                    // unit-length segment to the cell.
                    borderLine.VerticalAlignment = VerticalAlignment.Bottom;
                    borderLine.Stroke = SystemColors.ControlDarkBrush;
                    borderLine.Points.Add(new Point(0, 0));
                    borderLine.Points.Add(new Point(1, 0));

                    listItemGrid.Children.Add(borderLine);

                    switch (unitDef.UnitType)
                    {
                        case UnitTypes.ServoUnit:
                            if (!(unitDef is CServoUnitDef))
                            {
                                CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                            }
                            unitListItem = new ServoUnitListItem();
                            minRowHeight = CServoUnitDef.UnitRowHeight_Min;
                            break;

                        case UnitTypes.InputUnit:
                            if (!(unitDef is CInputUnitDef))
                            {
                                CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                            }
                            unitListItem = new InputUnitListItem();
                            minRowHeight = CInputUnitDef.UnitRowHeight_Min;
                            break;

                        case UnitTypes.OutputUnit:
                            if (!(unitDef is COutputUnitDef))
                            {
                                CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                            }
                            unitListItem = new OutputUnitListItem();
                            minRowHeight = COutputUnitDef.UnitRowHeight_Min;
                            break;

                            default:
                            break;
                    }
                    if (unitListItem == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }

                    // Header width and owner are set before the item joins the grid. The unit
                    // definition is assigned last, after the entry is in UnitListItemList, so a
                    // lookup such as GetUnitListItemHight already finds the row when the
                    // definition is set.
                    unitListItem.SetHeaderWidth(CCommonDef.Chart_ChartHeaderWidth);
                    unitListItem.InitItem(this);                    
                    // These handlers are removed again in InitUnitList; DragStart shows the drop
                    // overlay and DragEnd performs the reorder.
                    unitListItem.DragStart += this.UnitListItem_DragStart;
                    unitListItem.DragEnd += this.UnitListItem_DragEnd;

                    (unitListItem as FrameworkElement).Margin = new Thickness(0, 0, 0, 1);
                    // The 1 px bottom margin on the item, set just above, leaves the border line
                    // beneath it visible.
                    listItemGrid.Children.Add(unitListItem as FrameworkElement);

                    // GridSplitterを追加
                    gridSplitter.SetValue(Grid.RowProperty, this.UnitListItemList.Count);
                    // The splitter shares the row with the cell grid and sits on its bottom edge;
                    // a 3 px height with a -2 px bottom margin lets it straddle the border. With
                    // ShowsPreview on, the row height changes only when the drag ends, so
                    // DragCompleted reads the final height.
                    gridSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                    gridSplitter.VerticalAlignment = VerticalAlignment.Bottom;
                    gridSplitter.Background = new SolidColorBrush(Colors.Transparent);
                    gridSplitter.Foreground = null;
                    gridSplitter.Height = 3;
                    gridSplitter.ShowsPreview = true;
                    gridSplitter.IsTabStop = false;
                    gridSplitter.DragCompleted += this.UnitListItem_GridSplitter_DragCompleted;
                    gridSplitter.Margin = new Thickness(0, 0, 0, -2);

                    // RowDefinitionを追加
                    newRowDefinition.Height = new GridLength((double)unitDef.UnitRowHeight);
                    // The row starts at the stored UnitRowHeight in pixels and cannot be dragged
                    // below the type's minimum.
                    newRowDefinition.MinHeight = (double)minRowHeight;
                    // Inserting at the current count keeps unit rows ahead of any RowDefinitions
                    // that are not unit rows, and keeps each row index equal to the entry's index
                    // in UnitListItemList.
                    this.uiUnitListGrid.RowDefinitions.Insert(this.UnitListItemList.Count, newRowDefinition);

                    this.uiUnitListGrid.Children.Add(listItemGrid);
                    this.uiUnitListGrid.Children.Add(gridSplitter);

                    newUnitListItem.RowDef = newRowDefinition;
                    newUnitListItem.ParentGrid = listItemGrid;
                    newUnitListItem.UnitListItem = unitListItem;
                    newUnitListItem.GridSplitter = gridSplitter;

                    this.UnitListItemList.Add(newUnitListItem);

                    unitListItem.UnitDef = unitDef;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Redraws everything for the current chart. The scrollbar comes first because
        /// ViewStartTime reads its value; header, enabled state and each row's chart follow, then
        /// the add row, then the links, whose arrow positions are taken from the rows just redrawn,
        /// and UpdateLines places the hold, end and time lines last. in_bInit only affects the
        /// scrollbar, resetting it to its minimum.
        /// </summary>
        private void UpdateCharts(bool in_bInit = false)
        {
            try
            {
                if (this.ChartDef == null)
                {
                    return;
                }

                this.UpdateTimeScrollBar(in_bInit);
                this.UpdateTimeHeader();
                this.UpdateUnitListEnabled();

                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    unitListItemInfo.UnitListItem.UpdateChart();
                }

                this.uiListItem_Add.UpdateAll();

                this.UpdateLink();

                this.UpdateLines();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Full rebuild followed by a full redraw; used for structural changes, while drive and
        /// scale changes only call UpdateCharts.
        /// </summary>
        private void UpdateUnitList(bool in_bInit = false)
        {
            try
            {
                this.MakeUnitList();
                this.UpdateCharts(in_bInit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// The unit list is disabled without a chart, in fit mode and while online, so rows cannot
        /// be edited by mouse in those states.
        /// </summary>
        private void UpdateUnitListEnabled()
        {
            try
            {
                if (   (this.ChartDef == null)
                    || (this.ChartDef.IsFit)
                    || CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    this.uiUnitListParent.IsEnabled = false;
                    return;
                }

                this.uiUnitListParent.IsEnabled = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Hides the header when there are no rows or the chart is fit to the width; otherwise
        /// redraws it and disables it while running. UnitDefList is null whenever ChartDef is, so
        /// the short-circuit keeps the IsFit read off a null chart.
        /// </summary>
        private void UpdateTimeHeader()
        {
            try
            {
                if (   (this.UnitDefList == null)
                    || (this.ChartDef.IsFit)
                    )
                {
                    this.uiTimeHeader.Visibility = Visibility.Hidden;
                    return;
                }
                else
                {
                    this.uiTimeHeader.Visibility = Visibility.Visible;
                }

                this.uiTimeHeader.UpdateTimeHeader();

                if (!CFunctionManager.GetInstance().GetStatus(StatusValue.Running))
                {
                    this.uiTimeHeader.IsEnabled = true;
                }
                else
                {
                    this.uiTimeHeader.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Recomputes the time scrollbar from the current scale and width. In fit mode the view
        /// start does not come from the scrollbar, so it is frozen: all four limits collapse to the
        /// current value and the bar is disabled. Otherwise the range, viewport and step sizes are
        /// rebuilt, the value is either reset to the minimum or kept, and the bar is disabled while
        /// the controller is online and running.
        /// </summary>
        public void UpdateTimeScrollBar(bool in_bInit = false)
        {
            try
            {
                if (this.ChartDef == null)
                {
                    return;
                }

                if (this.ChartDef.IsFit)
                {
                    this.uiTimeScrollBar.IsEnabled = false;

                    this.uiTimeScrollBar.Minimum = this.uiTimeScrollBar.Value;
                    this.uiTimeScrollBar.MinMaximum = this.uiTimeScrollBar.Value;
                    this.uiTimeScrollBar.MaxMaximum = this.uiTimeScrollBar.Value;
                    this.uiTimeScrollBar.Maximum = this.uiTimeScrollBar.Value;

                    return;
                }

                // Steps scale inversely with ViewScale: at sec_1 and a ViewScale of 0.5 the small
                // step is 0.1 / 0.5 = 0.2 and the large step 1.0 / 0.5 = 2.0. An Unknown time
                // scale leaves both at 0.
                double smallChange = 0;
                double largeChange = 0;
                ChartConfigInfo chartInfo = new ChartConfigInfo()
                {
                    TimeScale = this.TimeScale,
                    ViewScale = this.ViewScale,
                    ViewStartTime = 0,
                };

                // Blank widths are measured with a start time of 0, so they are pure time lengths
                // at the current zoom, not positions.
                double LeftBlankWidth =  (double)CCommon.XPositionToTimeOnChart(chartInfo, BlankWidth_Left);
                double RightBlankWidth =  (double)CCommon.XPositionToTimeOnChart(chartInfo, BlankWidth_Right);

                switch (this.TimeScale)
                {
                    case TimeScales.ms_10:
                        smallChange = (double)(0.001m / this.ViewScale);
                        largeChange = (double)(0.01m / this.ViewScale);
                        break;
                    case TimeScales.ms_100:
                        smallChange = (double)(0.01m / this.ViewScale);
                        largeChange = (double)(0.1m / this.ViewScale);
                        break;
                    case TimeScales.sec_1:
                        smallChange = (double)(0.1m / this.ViewScale);
                        largeChange = (double)(1.0m / this.ViewScale);
                        break;
                }

                // ScreenTime is the time span of the visible chart width, used both as the
                // viewport size and to place the upper limits one screen before the end.
                double ScreenTime = (double)CCommon.XPositionToTimeOnChart(chartInfo, this.ChartAreaWidth);
                double NowTime = this.uiTimeScrollBar.Value;

                // A negative value lies inside the left blank, whose time length depends on the
                // zoom; it is mapped to pixels with the previous scale and back with the new one.
                // If -0.5 s was 50 px before and 50 px is now 0.25 s, the value becomes -0.25, so
                // the blank keeps its on-screen width. Values at or above 0 keep their time.
                if ((NowTime < 0) && (this.PreChartConfigInfo != null))
                {
                    NowTime = CCommon.TimeToXPositionOnChart(this.PreChartConfigInfo.Value, (decimal)NowTime);
                    NowTime = (double)CCommon.XPositionToTimeOnChart(chartInfo, NowTime);
                }

                // ValueChanged
                this.uiTimeScrollBar.ValueChanged -= this.uiTimeScrollBar_ValueChanged;
                // The ValueChanged handler was detached just before this block, so setting the
                // limits and value does not redraw in the middle of the update; the finally block
                // reattaches it and records the scale even when a step throws.
                try
                {
                    // 最小値は開始時に左にずれていた分
                    this.uiTimeScrollBar.Minimum = -LeftBlankWidth;
                    // The two upper limits are measured from the chart cycle and from
                    // Chart_Time_Max: each is that time minus one screen plus the right blank, so
                    // scrolling to it shows that time 100 px from the right edge. With a cycle of
                    // 10 s, a screen of 4 s and a blank of 1 s the first limit is 7 s.
                    this.uiTimeScrollBar.MinMaximum =
                        (double)ChartDef.ChartCycle - ScreenTime + RightBlankWidth;
                    this.uiTimeScrollBar.MaxMaximum =
                        (double)CCommonDef.Chart_Time_Max - ScreenTime + RightBlankWidth;
                    this.uiTimeScrollBar.ViewportSize = ScreenTime;

                    this.uiTimeScrollBar.SmallChange = smallChange;
                    this.uiTimeScrollBar.LargeChange = largeChange;

                    // On first display the view starts at the minimum, which shows the left blank
                    // before time 0; otherwise the previous, possibly rescaled, position is set
                    // again.
                    if (in_bInit)
                    {
                        this.uiTimeScrollBar.ForceSetValue(this.uiTimeScrollBar.Minimum);
                    }
                    else
                    {
                        this.uiTimeScrollBar.ForceSetValue((double)NowTime);
                    }

                }
                finally
                {
                    this.uiTimeScrollBar.ValueChanged += this.uiTimeScrollBar_ValueChanged;
                    PreChartConfigInfo = chartInfo;
                }

                // While the controller runs online the scroll position follows the current time,
                // so manual scrolling is disabled.
                if (   CFunctionManager.GetInstance().GetStatus(StatusValue.Online)
                    && CFunctionManager.GetInstance().GetStatus(StatusValue.Running))
                {
                    this.uiTimeScrollBar.IsEnabled = false;
                }
                else
                {
                    this.uiTimeScrollBar.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the link arrows for the time window from 100 px left of the chart area to 100
        /// px right of it. For each row it collects the outgoing links of its drives in that window
        /// and the incoming link of each such drive, and drops duplicates, since a link between two
        /// drives in view is found from both ends. It then resizes the arrow pool to the link
        /// count, assigns the links to the arrows in order, positions them and refreshes their
        /// selection state.
        /// </summary>
        private void UpdateLink()
        {
            try
            {
                ChartConfigInfo confInfo = new ChartConfigInfo();
                confInfo.TimeScale = TimeScale;
                confInfo.ViewScale = ViewScale;
                confInfo.ViewStartTime = ViewStartTime;

                // The 100 px padding matches the margin used when hiding arrows and lines, so an
                // arrow whose source is just off screen still shows its visible part.
                decimal minDispTime = CCommon.XPositionToTimeOnChart(confInfo, -100);
                decimal maxDispTime = CCommon.XPositionToTimeOnChart(confInfo, this.ChartAreaWidth + 100);

                List<LinkInfo> nowLinkList = new List<LinkInfo>();

                // 描画領域から少しはみ出てる分まで見た表示用リンクセット
                foreach (UnitListItemInfo ListItemInfo in this.UnitListItemList)
                {
                    IUnitListItem listItem = ListItemInfo.UnitListItem;

                    // GetDriveDataWithinTime supplies this row's drives that fall in the padded
                    // window; a drive's start time together with the row's unit type and number is
                    // the key that identifies it in link data.
                    List<CDriveDataBase> targetDriveList = CDriveDataBase.GetDriveDataWithinTime(listItem.DriveDataList, minDispTime, maxDispTime);
                    foreach (CDriveDataBase target in targetDriveList)
                    {
                        CLinkCommandData srcCommandData = new CLinkCommandData(listItem.UnitType, listItem.UnitNo, target.StartTime);
                        
                        // Outgoing links: this drive is the source and each entry of
                        // LinkDstDataList a destination.
                        foreach (CLinkCommandData dstCommandData in target.LinkDstDataList)
                        {
                            LinkInfo nowLinkData = new LinkInfo();
                            nowLinkData.SrcCommandData = srcCommandData.Clone();
                            nowLinkData.DstCommandData = dstCommandData.Clone();

                            // 同じものが既に登録されていないとき登録、被ってたら登録しない
                            if (nowLinkList.IndexOf(nowLinkData) < 0)
                            {
                                nowLinkList.Add(nowLinkData);
                            }
                        }

                        // Incoming link: LinkSrcData is the source of the link that ends at this
                        // drive, if there is one.
                        if (target.LinkSrcData != null)
                        {
                            LinkInfo nowLinkData = new LinkInfo();
                            nowLinkData.SrcCommandData = target.LinkSrcData.Clone();
                            nowLinkData.DstCommandData = srcCommandData.Clone();

                            // 同じものが既に登録されていないとき登録、被ってたら登録しない
                            if (nowLinkList.IndexOf(nowLinkData) < 0)
                            {
                                nowLinkList.Add(nowLinkData);
                            }
                        }
                    }

                    // 描画範囲の直後のドライブの被接続情報を参照する
                    CDriveDataBase justAfterDrive = CDriveDataBase.GetJustAfterDriveData(listItem.DriveDataList, maxDispTime, true);
                    // The first drive after the window can still have an arrow crossing the window
                    // when its source starts before the window's end; without this check that
                    // arrow would vanish while its source end is in view.
                    if (   (justAfterDrive != null) 
                        && (justAfterDrive.LinkSrcData != null)
                        && (justAfterDrive.LinkSrcData.StartTime < maxDispTime)
                        )
                    {
                        LinkInfo nowLinkData = new LinkInfo();
                        nowLinkData.SrcCommandData = justAfterDrive.LinkSrcData.Clone();
                        nowLinkData.DstCommandData = new CLinkCommandData(listItem.UnitType, listItem.UnitNo, justAfterDrive.StartTime);

                        if (nowLinkList.IndexOf(nowLinkData) < 0)
                        {
                            nowLinkList.Add(nowLinkData);
                        }
                    }
                }

                // Arrows are interchangeable, so the pool grows at the end and shrinks from the
                // front; the loop below overwrites the endpoints of every remaining arrow.
                while (LinkArrowList.Count < nowLinkList.Count)
                {
                    AddLinkArrow();
                }
                while (LinkArrowList.Count > nowLinkList.Count)
                {
                    RemoveLinkArrow();
                }
                for (int count = 0; count < nowLinkList.Count; count++)
                {
                    LinkInfo nowLinkData = nowLinkList[count];
                    LinkArrow nowLinkArrow = LinkArrowList[count];

                    // Fresh clones keep each arrow's endpoints independent of the list built above
                    // and of the chart's drive data.
                    nowLinkArrow.SrcDriveData = nowLinkData.SrcCommandData.Clone();
                    nowLinkArrow.DstDriveData = nowLinkData.DstCommandData.Clone();

                    UpdateLinkArrowPosition(nowLinkArrow);
                }

                // リンクが選択されている場合、アロー描画後に各描画矢印の選択/非選択を見直す
                UpdateLinkSelectStatus();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Creates a pooled arrow with its own belt polygon; the polygon is added to the canvas
        /// first so the arrow, added after it, draws on top of the belt.
        /// </summary>
        private void AddLinkArrow()
        {
            try
            {
                LinkArrow newLink = new LinkArrow();
                newLink.MouseLeftButtonUp += this.LinkArrow_MouseLeftButtonUp;
                newLink.MouseRightButtonUp += this.LinkArrow_MouseRightButtonUp;
                newLink.TimerPolygon = new Polygon();
                newLink.TimerPolygon.Fill = new System.Windows.Media.SolidColorBrush(TimerBelt_Color);

                this.uiLinkCanvas.Children.Add(newLink.TimerPolygon);
                this.uiLinkCanvas.Children.Add(newLink);
                LinkArrowList.Add(newLink);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Removes the first pooled arrow and its belt and unhooks its click handlers; an empty
        /// pool is left alone.
        /// </summary>
        private void RemoveLinkArrow()
        {
            try
            {
                if( LinkArrowList.Count <= 0 )
                {
                    return;
                }

                LinkArrow targetArrow = LinkArrowList[0];
                targetArrow.MouseLeftButtonUp -= this.LinkArrow_MouseLeftButtonUp;
                targetArrow.MouseRightButtonUp -= this.LinkArrow_MouseRightButtonUp;
                this.uiLinkCanvas.Children.Remove(targetArrow);
                this.uiLinkCanvas.Children.Remove(targetArrow.TimerPolygon);
                LinkArrowList.Remove(targetArrow);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Left click on an arrow selects its link in the chart model; events whose source is not a
        /// LinkArrow are ignored.
        /// </summary>
        private void LinkArrow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LinkArrow linkArrow = e.Source as LinkArrow;
                if (   (linkArrow == null)
                    )
                {
                    return;
                }

                SelectLinkArrow(linkArrow.SrcDriveData, linkArrow.DstDriveData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Right click selects the arrow only if it is not already selected, remembers it for the
        /// context menu handlers and opens the LinkArrowContextMenu resource. The menu handlers
        /// check that the remembered arrow is still in LinkArrowList, since a redraw in between can
        /// shrink the pool.
        /// </summary>
        private void LinkArrow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            LinkArrow linkArrow = null;

            try
            {
                linkArrow = e.Source as LinkArrow;
                if (linkArrow == null)
                {
                    return;
                }

                // 右クリックだけで選択する
                if (!linkArrow.IsSelected)
                {
                    SelectLinkArrow(linkArrow.SrcDriveData, linkArrow.DstDriveData);
                }

                this.ContextMenuParent = linkArrow;

                ((ContextMenu)this.Resources["LinkArrowContextMenu"]).IsOpen = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Refreshes the drive highlight of each row and the selection state of each arrow after
        /// the chart's selection changes.
        /// </summary>
        private void ChartDef_SelectInfoChanged(SelectDriveInfo? in_SelectDriveInfo, SelectLinkInfo? in_SelectLinkInfo)
        {
            foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
            {
                if(unitListItemInfo.UnitListItem != null)
                {
                    unitListItemInfo.UnitListItem.UpdateSelectDriveStatus();
                }
            }

            UpdateLinkSelectStatus();
        }

        /// <summary>
        /// Marks an arrow selected when the selected link is on this page and both ends match it by
        /// unit type, unit number and start time; any other arrow, and every arrow when there is no
        /// selection or the chart is in fit mode, is deselected.
        /// </summary>
        public void UpdateLinkSelectStatus()
        {
            try
            {
                SelectLinkInfo? selectLinkInfo = this.SelectLinkInfo;

                foreach (LinkArrow curArrow in LinkArrowList)
                {
                    bool nowIsSelected = false;

                    if (    (selectLinkInfo != null)
                        &&  (this.ChartPageNo == selectLinkInfo.Value.ChartPageNo)
                        &&  (curArrow.SrcDriveData.UnitType == selectLinkInfo.Value.SrcCommandData.UnitType)
                        &&  (curArrow.SrcDriveData.UnitNo == selectLinkInfo.Value.SrcCommandData.UnitNo)
                        &&  (curArrow.SrcDriveData.StartTime == selectLinkInfo.Value.SrcCommandData.StartTime)
                        &&  (this.ChartPageNo == selectLinkInfo.Value.ChartPageNo)
                        &&  (curArrow.DstDriveData.UnitType == selectLinkInfo.Value.DstCommandData.UnitType)
                        &&  (curArrow.DstDriveData.UnitNo == selectLinkInfo.Value.DstCommandData.UnitNo)
                        &&  (curArrow.DstDriveData.StartTime == selectLinkInfo.Value.DstCommandData.StartTime)
                        )
                    {
                        nowIsSelected = true;
                    }

                    curArrow.IsSelected = nowIsSelected;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns the selected drive's start time when the selection is on this page and belongs
        /// to the given unit, and null otherwise, including in fit mode where SelectDriveInfo is
        /// hidden.
        /// </summary>
        public decimal? GetSelectDriveStartTime(ChartPageInfo in_ChartPageInfo)
        {
            try
            {
                if (   (this.SelectDriveInfo != null)
                    && (this.SelectDriveInfo.Value.UnitType == in_ChartPageInfo.UnitType)
                    && (this.SelectDriveInfo.Value.UnitNo == in_ChartPageInfo.UnitNo)
                    && (this.SelectDriveInfo.Value.ChartPageNo == this.ChartPageNo)
                    )
                {
                    return this.SelectDriveInfo.Value.DriveStartTime;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return null;
        }

        /// <summary>
        /// Inserts and removals are handled as modifications: the whole chart is redrawn, and the
        /// comment-only flag is not used.
        /// </summary>
        private void ChartDef_InsertedDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData)
        {
            try
            {
                this.ChartDef_ModifyDriveData(in_ChartPageInfo, in_DriveData, false);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartDef_ModifyDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData, Boolean in_bCommentOnly)
        {
            try
            {
                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartDef_RemovedDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData)
        {
            try
            {
                this.ChartDef_ModifyDriveData(in_ChartPageInfo, in_DriveData, false);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Link creation and removal share ChartDef_ModifyLinkData.
        /// </summary>
        private void ChartDef_CreatedLinkData(int in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData)
        {
            try
            {
                this.ChartDef_ModifyLinkData(in_nChartPageNo, in_SrcLinkCommandData, in_DstLinkCommandData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Handles a link change on this page only: redraws the source and destination rows,
        /// skipping a unit that has no row here, then rebuilds the arrows.
        /// </summary>
        private void ChartDef_ModifyLinkData(int in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData)
        {
            IUnitListItem srcUnitListItem = null;
            IUnitListItem dstUnitListItem = null;

            try
            {
                if (in_nChartPageNo != this.ChartPageNo)
                {
                    return;
                }

                srcUnitListItem = this.GetUnitListItem(in_SrcLinkCommandData.UnitType, in_SrcLinkCommandData.UnitNo);
                if (srcUnitListItem != null)
                {
                    srcUnitListItem.UpdateChart();
                }

                dstUnitListItem = this.GetUnitListItem(in_DstLinkCommandData.UnitType, in_DstLinkCommandData.UnitNo);
                if (dstUnitListItem != null)
                {
                    dstUnitListItem.UpdateChart();
                }

                this.UpdateLink();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void ChartDef_RemovedLinkData(int in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData)
        {
            try
            {
                this.ChartDef_ModifyLinkData(in_nChartPageNo, in_SrcLinkCommandData, in_DstLinkCommandData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Linear search for the row of a unit; returns the first match, or null when the unit has
        /// no row.
        /// </summary>
        private IUnitListItem GetUnitListItem(UnitTypes in_UnitType, int in_nUnitNo)
        {
            IUnitListItem unitListItem = null;

            try
            {
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (   (unitListItemInfo.UnitListItem.UnitType == in_UnitType)
                        && (unitListItemInfo.UnitListItem.UnitNo == in_nUnitNo))
                    {
                        unitListItem = unitListItemInfo.UnitListItem;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return unitListItem;
        }

        /// <summary>
        /// Finds a row bundle by item reference; the result is null when the item is not one of the
        /// current rows, for example after a rebuild replaced it.
        /// </summary>
        private UnitListItemInfo? GetUnitListItemInfo(IUnitListItem in_UnitListItem)
        {
            UnitListItemInfo? ret = null;

            try
            {
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (unitListItemInfo.UnitListItem == in_UnitListItem)
                    {
                        ret = unitListItemInfo;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// This and the following small methods forward to the chart model for list items and
        /// dialogs, and need a chart to be set.
        /// </summary>
        public int GetNewUnitRowNo()
        {
            return this.ChartDef.GetNewUnitRowNo();
        }

        public int GetNewUnitNo(UnitTypes in_UnitType)
        {
            return this.ChartDef.GetNewUnitNo(in_UnitType);
        }

        public int GetUnitRowNo(CUnitDefBase in_UnitDef)
        {
            return this.ChartDef.GetUnitRowNo(in_UnitDef);
        }

        public int GetNewStationNo()
        {
            return this.ChartDef.GetNewStationNo();
        }

        public string GetDefaultUnitName(UnitTypes in_UnitType)
        {
            return this.ChartDef.GetDefaultUnitName(in_UnitType);
        }

        public string GetCopyUnitName(string in_strUnitName)
        {
            return this.ChartDef.GetCopyUnitName(in_strUnitName);
        }

        public bool IsCanAddUnit(UnitTypes in_UnitType)
        {
            return this.ChartDef.IsCanAddUnit(in_UnitType);
        }

        /// <summary>
        /// Returns 0 when no chart is set.
        /// </summary>
        public int GetUnitDefNum()
        {
            if (this.UnitDefList == null)
            {
                return 0;
            }

            return this.UnitDefList.Count;
        }

        /// <summary>
        /// Counts drives of the unit type on this page; InsertCommand and InsertSignal compare it
        /// with GetMaxDriveNum to decide whether to warn.
        /// </summary>
        public uint GetRegisteredDriveNum(UnitTypes in_UnitType)
        {
            return this.ChartDef.GetRegisteredDriveNum(in_UnitType, this.ChartPageNo);
        }

        public uint GetMaxDriveNum(UnitTypes in_UnitType)
        {
            return CCommon.GetMaxDriveNum(in_UnitType);
        }

        /// <summary>
        /// Full row width: header column plus chart column.
        /// </summary>
        public double GetUnitListItemWidth()
        {
            return this.uiHeaderColumnDef.ActualWidth + this.uiChartColumnDef.ActualWidth;
        }

        /// <summary>
        /// Returns the height set on the item's RowDefinition, or 0 for an item that is not a
        /// current row. MakeUnitList sets absolute heights, so Value is a pixel height rather than
        /// a star factor.
        /// </summary>
        public double GetUnitListItemHight(IUnitListItem in_UnitListItem)
        {
            double ret = 0;

            try
            {
                UnitListItemInfo? unitListItemInfo = this.GetUnitListItemInfo(in_UnitListItem);
                if (unitListItemInfo == null)
                {
                    goto EXIT_POINT;
                }

                ret = unitListItemInfo.Value.RowDef.Height.Value;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// Selects the drive starting at in_dcStartTime in the given unit on this page, or clears
        /// the drive selection when the time is null.
        /// </summary>
        public void SelectDriveData(UnitTypes in_UnitType, int in_nUnitNo, decimal? in_dcStartTime)
        {
            SelectDriveInfo selectDriveInfo = new SelectDriveInfo();

            try
            {
                // 渡されたDriveDataの選択位置をセットする
                if (in_dcStartTime != null)
                {
                    selectDriveInfo.UnitType = in_UnitType;
                    selectDriveInfo.UnitNo = in_nUnitNo;
                    selectDriveInfo.ChartPageNo = this.ChartPageNo;
                    selectDriveInfo.DriveStartTime = in_dcStartTime.Value;
                }
                this.ChartDef.SetSelectDriveInfo(in_dcStartTime != null ? selectDriveInfo : (SelectDriveInfo?)null);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Adds the unit's default command at the given time as an undoable add. The time is
        /// snapped with CCommon.GetNearbyNum to a step of 0.01 at ms_10 and ms_100 and 0.1 at
        /// sec_1, the default command is moved there, and the chart is asked whether it can be
        /// inserted. When it cannot, a warning appears only if the unit type has reached its drive
        /// limit; other refusals end without a message.
        /// </summary>
        public void InsertCommand(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcInsertTime)
        {
            CServoUnitDef unitDef = null;
            decimal adjustValue = 0;
            CCommandData defaultData = null;

            try
            {
                if (in_dcInsertTime < 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 対象ユニットが存在するか確認
                unitDef = ChartDef.GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef;
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // timesScale により、ずれる幅調整処理
                switch (this.TimeScale)
                {
                    case TimeScales.ms_10:
                        adjustValue = 0.01m;
                        break;
                    case TimeScales.ms_100:
                        adjustValue = 0.01m;
                        break;
                    case TimeScales.sec_1:
                        adjustValue = 0.10m;
                        break;
                }
                in_dcInsertTime = CCommon.GetNearbyNum(in_dcInsertTime, adjustValue);

                // 指定位置に配置可能な指令を作成
                defaultData = unitDef.DefaultCommandData;
                defaultData.UpdateStartTime(in_dcInsertTime);

                ChartPageInfo pageInfo = new ChartPageInfo();
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                if (!ChartDef.IsCanInsertDrive(pageInfo, defaultData))
                {
                    // 登録可能数以上登録しようとしている場合は注意表示
                    if (GetRegisteredDriveNum(in_UnitType) >= GetMaxDriveNum(in_UnitType))
                    {
                        MessageBox.Show(YeResource.GetString("MESSAGE_MAXREGIST_COMMAND"),
                            App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return;
                }

                // Undo処理を登録
                CDriveAddDelete driveModify = new CDriveAddDelete(EditTypes.Add);
                driveModify.UnitType = in_UnitType;
                driveModify.UnitNo = in_nUnitNo;
                driveModify.ChartPageNo = this.ChartPageNo;
                driveModify.DriveData = defaultData;

                // The view is not redrawn here; redraws in this control come from its chart event
                // handlers.
                CUndoRedoManager.GetInstance().Regist(driveModify);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Adds a zero-length signal, start equal to end, at the snapped time as an undoable add.
        /// Snapping and the limit warning work as in InsertCommand, except that a time of exactly
        /// 0.3 is snapped with a 0.01 step whatever the scale.
        /// </summary>
        public void InsertSignal(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcInsertTime)
        {
            decimal adjustValue = 0;

            try
            {
                if (in_dcInsertTime < 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // タイムスケールによるズレの幅調整
                switch (this.TimeScale)
                {
                    case TimeScales.ms_10:
                        adjustValue = 0.01m;
                        break;
                    case TimeScales.ms_100:
                        adjustValue = 0.01m;
                        break;
                    case TimeScales.sec_1:
                        adjustValue = 0.10m;
                        break;
                }
                if (in_dcInsertTime == 0.3m)
                {
                    adjustValue = 0.01m;
                }
                in_dcInsertTime = CCommon.GetNearbyNum(in_dcInsertTime, adjustValue);

                // 指定位置に配置可能な信号を作成
                CSignalData defaultData = new CSignalData();
                defaultData.StartTime = in_dcInsertTime;
                defaultData.EndTime = in_dcInsertTime;

                ChartPageInfo pageInfo = new ChartPageInfo();
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                if (!ChartDef.IsCanInsertDrive(pageInfo, defaultData))
                {
                    // 登録可能数以上登録しようとしている場合は注意表示
                    if (GetRegisteredDriveNum(in_UnitType) >= GetMaxDriveNum(in_UnitType))
                    {
                        MessageBox.Show(YeResource.GetString("MESSAGE_MAXREGIST_SIGNAL"), 
                            App.GetTitle(), 
                            MessageBoxButton.OK, 
                            MessageBoxImage.Warning);
                    }
                    return;
                }

                // Undo処理を登録
                CDriveAddDelete driveModify = new CDriveAddDelete(EditTypes.Add);
                driveModify.UnitType = in_UnitType;
                driveModify.UnitNo = in_nUnitNo;
                driveModify.ChartPageNo = this.ChartPageNo;
                driveModify.DriveData = defaultData;

                CUndoRedoManager.GetInstance().Regist(driveModify);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Opens the start-time dialog for an existing drive and registers the edited copy as an
        /// undoable modification. The unit definition is fetched only to check the unit exists, and
        /// a cancelled or closed dialog returns without a change.
        /// </summary>
        public void EditDriveDataStartTime(
            UnitTypes in_UnitType, 
            int in_nUnitNo, 
            decimal in_dcStartTime,
            decimal? in_dcDefaultStartTime = null
            )
        {
            // ChartPageInfo is a struct whose three fields are assigned one by one before use; C#
            // accepts the unassigned local only because every field is set, so adding a field to
            // the struct means these declarations must assign it too.
            ChartPageInfo pageInfo;
            CDriveDataBase driveData = null;
            CUnitDefBase unitDef = null;
            Dialogs.StartTimeSetDlg startTimeDlg = null;
            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                driveData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime);
                if (driveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                unitDef = this.ChartDef.GetUnitDef(in_UnitType, in_nUnitNo);
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 開始時刻設定ダイアログを起動
                startTimeDlg = new Dialogs.StartTimeSetDlg();
                startTimeDlg.SetDriveData(pageInfo, driveData);
                // in_dcDefaultStartTime is passed on unchanged, null when the caller has none.
                startTimeDlg.SetDefaultStartTime(in_dcDefaultStartTime);

                startTimeDlg.Owner = Application.Current.MainWindow;
                bool? bRet = startTimeDlg.ShowDialog();
                if ((bRet == false) || (bRet == null))
                {
                    return;
                }

                CDriveModify modifyCommand = new CDriveModify();
                modifyCommand.UnitType = in_UnitType;
                modifyCommand.UnitNo = in_nUnitNo;
                modifyCommand.ChartPageNo = this.ChartPageNo;
                // The before state is a clone, so the undo command holds a snapshot independent of
                // the live drive object.
                modifyCommand.BefDriveData = driveData.Clone();
                modifyCommand.AftDriveData = startTimeDlg.GetDriveData();

                CUndoRedoManager.GetInstance().Regist(modifyCommand);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Registers an undoable delete for the drive that starts at in_dcStartTime; PARAM_ERR is
        /// raised when there is no such drive. The command receives the chart's own drive object
        /// rather than a clone.
        /// </summary>
        public void RemoveDriveData(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            ChartPageInfo pageInfo;
            CDriveAddDelete driveModifyCommand;
            CDriveDataBase driveData = null;

            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;

                if (!this.ChartDef.IsExistDriveData(pageInfo, in_dcStartTime))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                driveData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime);

                driveModifyCommand = new CDriveAddDelete(EditTypes.Delete);
                driveModifyCommand.UnitType = in_UnitType;
                driveModifyCommand.UnitNo = in_nUnitNo;
                driveModifyCommand.ChartPageNo = this.ChartPageNo;
                driveModifyCommand.DriveData = driveData;

                CUndoRedoManager.GetInstance().Regist(driveModifyCommand);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Edits a drive's comment title and detail in a dialog. Cancelling, or closing with both
        /// fields unchanged, registers nothing; otherwise a modification with IsCommentOnly set is
        /// registered, whose before and after copies differ only in the two comment fields.
        /// </summary>
        public void EditDriveComment(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            ChartPageInfo pageInfo;
            CDriveDataBase driveData = null;

            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                driveData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime);
                if (driveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // コメント編集ダイアログを起動
                Dialogs.CommentEditDlg commentDlg = new Dialogs.CommentEditDlg();
                commentDlg.CommentTitle = driveData.CommentTitle;
                commentDlg.CommentDetail = driveData.CommentDetail;

                commentDlg.Owner = Application.Current.MainWindow;
                bool? bRet = commentDlg.ShowDialog();
                if ((bRet == false) || (bRet == null))
                {
                    return;
                }

                    // 変更なければ終了
                if (   (commentDlg.CommentTitle == driveData.CommentTitle)
                    && (commentDlg.CommentDetail == driveData.CommentDetail)
                    )
                {
                    return;
                }

                CDriveModify modifyCommand = new CDriveModify();
                modifyCommand.UnitType = in_UnitType;
                modifyCommand.UnitNo = in_nUnitNo;
                modifyCommand.ChartPageNo = this.ChartPageNo;
                modifyCommand.BefDriveData = driveData.Clone();
                modifyCommand.AftDriveData = driveData.Clone();
                modifyCommand.AftDriveData.CommentTitle = commentDlg.CommentTitle;
                modifyCommand.AftDriveData.CommentDetail = commentDlg.CommentDetail;
                modifyCommand.IsCommentOnly = true;

                CUndoRedoManager.GetInstance().Regist(modifyCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Opens the command dialog for a servo drive and registers the edited command as an
        /// undoable modification. The preview handler is attached only for the modal dialog's
        /// lifetime; the finally block detaches it whether the dialog was confirmed, cancelled or
        /// an error occurred.
        /// </summary>
        public void EditCommandData(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            ChartPageInfo pageInfo;
            CCommandData commandData = null;
            CServoUnitDef unitDef = null;
            Dialogs.CommandEditDlg commandDlg = null;

            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                commandData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime) as CCommandData;
                if (commandData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                unitDef = this.ChartDef.GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef;
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 指令編集ダイアログを起動
                commandDlg = new Dialogs.CommandEditDlg();
                commandDlg.SetCommandData(pageInfo, commandData);
                commandDlg.IsShowPreviewChanged += this.CommandEditDlg_IsShowPreviewChanged;

                commandDlg.Owner = Application.Current.MainWindow;
                bool? bRet = commandDlg.ShowDialog();
                if ((bRet == false) || (bRet == null))
                {
                    return;
                }

                CDriveModify modifyCommand = new CDriveModify();
                modifyCommand.UnitType = in_UnitType;
                modifyCommand.UnitNo = in_nUnitNo;
                modifyCommand.ChartPageNo = this.ChartPageNo;
                modifyCommand.BefDriveData = commandData.Clone();
                modifyCommand.AftDriveData = commandDlg.GetCommandData();

                CUndoRedoManager.GetInstance().Regist(modifyCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if(commandDlg != null)
                {
                    commandDlg.IsShowPreviewChanged -= this.CommandEditDlg_IsShowPreviewChanged;
                }
            }
        }

        /// <summary>
        /// Draws or hides the live preview of the command being edited in the servo row of the
        /// dialog's unit. The preview is marked as an error when the new command ends after
        /// Chart_Time_Max or when the chart refuses to replace the original command, identified by
        /// its start time, with the new one.
        /// </summary>
        private void CommandEditDlg_IsShowPreviewChanged(Object in_sender, bool in_bShowPreview)
        {
            try
            {
                Dialogs.CommandEditDlg dlg = in_sender as Dialogs.CommandEditDlg;
                if (dlg == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                IUnitListItem unitListItem = this.GetUnitListItem(dlg.ChartPageInfo.UnitType, dlg.ChartPageInfo.UnitNo);

                ServoUnitListItem servoUnitListItem = unitListItem as ServoUnitListItem;

                if (servoUnitListItem == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                if (!in_bShowPreview)
                {
                    servoUnitListItem.HideDrivePreview();
                    return;
                }

                CCommandData newCmdData = dlg.GetCommandData();

                // 時刻がレンジ以上だったらエラー
                bool isError = false;

                if (newCmdData.EndTime > CCommonDef.Chart_Time_Max)
                {
                    isError = true;
                }
                else
                {
                    isError = !(ChartDef.IsCanUpdateDriveData(dlg.ChartPageInfo, dlg.CommandData.StartTime, newCmdData));
                }
                servoUnitListItem.ShowDrivePreview(newCmdData, isError);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Flips the sign of the command's Movement, so 30 becomes -30, recomputes its velocity
        /// plot with the unit's acceleration unit and registers the change as an undoable
        /// modification of the original.
        /// </summary>
        public void ReverseCommand(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            ChartPageInfo pageInfo;
            CCommandData commandData = null;
            CCommandData newCommandData = null;
            CServoUnitDef unitDef = null;

            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                commandData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime) as CCommandData;
                if (commandData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                unitDef = this.ChartDef.GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef;
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                newCommandData = commandData.Clone() as CCommandData;
                if (newCommandData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // 移動量の正負を反転
                newCommandData.Movement = newCommandData.Movement * -1m;

                // 速度プロットデータを再計算
                CCommon.GetVelocityPlotData(ref newCommandData , unitDef.AccelerationUnit);

                CDriveModify modifyCommand = new CDriveModify();
                modifyCommand.UnitType = in_UnitType;
                modifyCommand.UnitNo = in_nUnitNo;
                modifyCommand.ChartPageNo = this.ChartPageNo;
                modifyCommand.BefDriveData = commandData.Clone();
                modifyCommand.AftDriveData = newCommandData;

                CUndoRedoManager.GetInstance().Regist(modifyCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Makes the command at the given time the unit's default, which later InsertCommand calls
        /// place. The assignment is made directly on the unit definition, not through the undo
        /// manager, and stores the chart's own command object.
        /// </summary>
        public void SetDefaultCommand(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            ChartPageInfo pageInfo;
            CCommandData commandData = null;
            CServoUnitDef unitDef = null;

            try
            {
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                commandData = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime) as CCommandData;
                if (commandData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                unitDef = this.ChartDef.GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef;
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                } 

                unitDef.DefaultCommandData = commandData;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Enters link-creation mode from a source drive, optionally re-attaching the existing link
        /// to in_DstDriveData. It returns without entering the mode when the drive cannot be a link
        /// source or lies completely outside the visible time range. For a re-attach the old link
        /// is removed from the chart right away; EndCreateLink puts it back on cancel or when no
        /// destination is chosen, and CreateLinkData does so when its timer dialog is cancelled.
        /// CancelCreateLink is handed to the window mask as its cancel callback.
        /// </summary>
        public void StartCreateLink(CLinkCommandData in_SrcDriveData, CLinkCommandData in_DstDriveData = null)
        {
            MainWindow window;
            ChartPageInfo pageInfo;
            CDriveDataBase srcDriveData = null;

            try
            {
                window = Application.Current.MainWindow as MainWindow;
                if (window == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                pageInfo.UnitType = in_SrcDriveData.UnitType;
                pageInfo.UnitNo = in_SrcDriveData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;

                // リンク元ドライブが存在しなければ何もしない
                if (!this.ChartDef.IsCanCreateLinkDriver(pageInfo, in_SrcDriveData.StartTime))
                {
                    return;
                }

                srcDriveData = this.ChartDef.GetDriveData(pageInfo, in_SrcDriveData.StartTime);
                if (srcDriveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                if(   srcDriveData.StartTime > this.ViewEndTime
                   || srcDriveData.EndTime < this.ViewStartTime)
                {
                    //表示範囲外の矢印をつけたとしても表示されないので、処理しない
                    return;
                }

                this.uiCreateProcLinkArrow.SrcDriveData = in_SrcDriveData;
                this.CreateLink_DstDriveData = in_DstDriveData;

                // 既にLink先が存在するなら、一旦Linkを省く(繋ぎ直しのため)
                if (in_DstDriveData != null)
                {
                    this.ChartDef.RemoveLinkData(this.ChartPageNo, in_SrcDriveData, in_DstDriveData, true);
                }

                // The mode is switched on before the mask is started and the arrow drawn, because
                // UpdateCreateLinkArrow does nothing outside the mode.
                this.IsCreateLinkMode = true;

                window.StartWindowMask(this.uiMaskDummy, this.CancelCreateLink);

                this.UpdateCreateLinkArrow();
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Leaves link-creation mode. Drive previews are hidden in every row first, even when the
        /// mode is already off. On cancel the removed link is restored when re-attaching and
        /// nothing else happens. On commit the window mask is ended; with no destination the
        /// original link is restored, and otherwise CreateLinkData asks for the timer and registers
        /// the change. The destination may be a real drive or the placeholder UpdateCreateLinkArrow
        /// sets for a new default drive.
        /// </summary>
        public void EndCreateLink(bool in_bCancel)
        {
            try
            {
                MainWindow window = Application.Current.MainWindow as MainWindow;
                if (window == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                foreach (UnitListItemInfo info in this.UnitListItemList)
                {
                    info.UnitListItem.HideDrivePreview();
                }

                if (!this.IsCreateLinkMode)
                {
                    return;
                }
                this.IsCreateLinkMode = false;

                if (in_bCancel)
                {
                    if (this.CreateLink_DstDriveData != null)
                    {
                        this.ChartDef.CreateLinkData(this.ChartPageNo, this.uiCreateProcLinkArrow.SrcDriveData, this.CreateLink_DstDriveData, true);
                    }

                    return;
                }

                window.EndWindowMask();

                // もしドロップ先のユニットが無ければ、統合前とする
                if (this.uiCreateProcLinkArrow.DstDriveData == null)
                {
                    // 繋ぎ直し前にリンクを削除してたのなら、リンクを元に戻す
                    if (this.CreateLink_DstDriveData != null)
                    {
                        // 何もしない場合は、元に戻ってる状態
                        this.ChartDef.CreateLinkData(this.ChartPageNo, this.uiCreateProcLinkArrow.SrcDriveData, this.CreateLink_DstDriveData, true);
                    }
                    return;
                }

                this.CreateLinkData(this.uiCreateProcLinkArrow.SrcDriveData, this.CreateLink_DstDriveData, this.uiCreateProcLinkArrow.DstDriveData);


            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Cancel callback handed to the window mask in StartCreateLink.
        /// </summary>
        public void CancelCreateLink()
        {
            try
            {
                this.EndCreateLink(true);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Completes a link from a source drive to a destination that is either an existing drive
        /// or a new default drive at the dropped time. The timer dialog starts from the gap between
        /// the source end and the destination start; if it is cancelled the re-attached link is
        /// restored. Otherwise one undo group is built in this order: delete the old link, move or
        /// add the destination drive, add the new link, so a single undo reverts the whole
        /// operation.
        /// </summary>
        private void CreateLinkData(CLinkCommandData in_SrcCommandData, CLinkCommandData in_BefDstCommandData, CLinkCommandData in_AftDstCommandData)
        {
            ChartPageInfo pageInfo;
            CDriveDataBase srcDrive, dstDrive;
            Dialogs.TimerSetDlg timerSetDialog;
            CCommandGroup commandGroup;

            decimal timerMoved = 0;
            bool isNewCommandUnit = false;

            try
            {
                // リンク元ドライブが存在しなければエラー
                pageInfo.UnitType = in_SrcCommandData.UnitType;
                pageInfo.UnitNo = in_SrcCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;

                // The source must exist, must be allowed as a link source and must be retrievable;
                // each failure raises PARAM_ERR.
                if (!this.ChartDef.IsExistDriveData(pageInfo, in_SrcCommandData.StartTime))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // データ名が存在して、リンク元に指定可能なのかをチェック
                if (!ChartDef.IsCanCreateLinkDriver(pageInfo, in_SrcCommandData.StartTime))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // リンク元ドライブが存在しなければエラー
                srcDrive = this.ChartDef.GetDriveData(pageInfo, in_SrcCommandData.StartTime);
                if (srcDrive == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // pageInfo is reused for the destination; from here on it describes the
                // destination unit, and that is what the timer dialog receives.
                pageInfo.UnitType = in_AftDstCommandData.UnitType;
                pageInfo.UnitNo = in_AftDstCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                // リンク先への一連のドライブを取得する
                if (this.ChartDef.IsExistDriveData(pageInfo, in_AftDstCommandData.StartTime))
                {
                    // データ名が存在して、リンク先に指定可能なのかをチェック
                    if (!ChartDef.IsCanConnectLinkDriver(pageInfo, in_AftDstCommandData.StartTime))
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    }

                    // リンク先ドライブが存在する前提
                    dstDrive = this.ChartDef.GetDriveData(pageInfo, in_AftDstCommandData.StartTime).Clone();

                    if (dstDrive == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    }
                }
                else
                {
                    // なければ、デフォルトデータを作成し、新規ユニット作成であると記憶し
                    // OKならば順次処理に移行
                    dstDrive = this.GetDefaultDrivetData(in_AftDstCommandData.UnitType, in_AftDstCommandData.UnitNo, in_AftDstCommandData.StartTime);

                    // isNewCommandUnit marks that the destination drive does not exist yet, so the
                    // group must add it rather than modify it.
                    isNewCommandUnit = true;
                }

                // 移動させる時間設定ダイアログが表示される
                timerSetDialog = new Dialogs.TimerSetDlg();
                // The third argument is the current gap; a source ending at 2.0 and a destination
                // starting at 2.5 give 0.5.
                timerSetDialog.SetDriveData(pageInfo, dstDrive, dstDrive.StartTime - srcDrive.EndTime);

                timerSetDialog.Owner = Application.Current.MainWindow;

                bool? nRetDiagOK = timerSetDialog.ShowDialog();

                // 変更中止
                if (nRetDiagOK == false)
                {
                    // リンクを元に戻す
                    if (in_BefDstCommandData != null)
                    {
                        this.ChartDef.CreateLinkData(this.ChartPageNo, in_SrcCommandData, in_BefDstCommandData, true);
                    }
                    return;
                }

                // === 編集処理に行く場合 ===
                commandGroup = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Link, EditTypes.Add);

                // 古いドライブからのリンクを削除
                if (!isNewCommandUnit)
                {
                    // StartCreateLink removed the old link from the chart directly. It is put back
                    // here with false as the last argument and a delete command for it is added to
                    // the group, so the removal becomes part of the undoable change and undo
                    // brings the link back.
                    if (in_BefDstCommandData != null)
                    {
                        this.ChartDef.CreateLinkData(this.ChartPageNo, in_SrcCommandData, in_BefDstCommandData, false);
                        CLinkAddDelete linkDeleteCommand = new CLinkAddDelete(EditTypes.Delete);
                        linkDeleteCommand.ChartPageNo = this.ChartPageNo;
                        linkDeleteCommand.SrcCommandData = in_SrcCommandData.Clone();
                        linkDeleteCommand.DstCommandData = in_BefDstCommandData.Clone();
                        commandGroup.CommandList.Add(linkDeleteCommand);
                    }

                    // 先のドライブのデータを変更
                    timerMoved = timerSetDialog.GetTimer() - (dstDrive.StartTime - srcDrive.EndTime);
                    // timerMoved is the change in the gap: with a gap of 0.5 and a new timer of
                    // 0.8 it is 0.3, and the destination drive is changed to the dialog's drive
                    // data only when it is not zero.
                    if (timerMoved != 0)
                    {
                        CDriveModify driveModify = new CDriveModify();
                        driveModify.UnitType = in_AftDstCommandData.UnitType;
                        driveModify.UnitNo = in_AftDstCommandData.UnitNo;
                        driveModify.ChartPageNo = this.ChartPageNo;
                        driveModify.BefDriveData = dstDrive.Clone();
                        driveModify.AftDriveData = timerSetDialog.GetDriveData();

                        commandGroup.CommandList.Add(driveModify);
                    }
                }
                else
                {
                    // リンク先として新規ユニットデータを作る場合
                    CDriveAddDelete driveAddCommand = new CDriveAddDelete(EditTypes.Add);
                    driveAddCommand.UnitType = in_AftDstCommandData.UnitType;
                    driveAddCommand.UnitNo = in_AftDstCommandData.UnitNo;
                    driveAddCommand.ChartPageNo = this.ChartPageNo;
                    driveAddCommand.DriveData = timerSetDialog.GetDriveData();

                    commandGroup.CommandList.Add(driveAddCommand);

                    // For a new drive the whole timer is the shift, counted from the dropped time,
                    // which for the placeholder is the source end; a timer of 0.3 after a source
                    // ending at 2.0 gives 2.3.
                    timerMoved = timerSetDialog.GetTimer();
                }

                CLinkAddDelete linkAddCommand = new CLinkAddDelete(EditTypes.Add);
                linkAddCommand.ChartPageNo = this.ChartPageNo;
                linkAddCommand.SrcCommandData = in_SrcCommandData.Clone();
                linkAddCommand.DstCommandData = in_AftDstCommandData.Clone();
                // The link's destination start time is shifted by the same amount so it names the
                // destination drive at its new start time, 2.5 + 0.3 = 2.8 in the example above.
                linkAddCommand.DstCommandData.StartTime += timerMoved;

                commandGroup.CommandList.Add(linkAddCommand);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns the chart's default drive for the unit, moved to in_dcStartTime; NG is raised
        /// when the chart has none.
        /// </summary>
        private CDriveDataBase GetDefaultDrivetData(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            CDriveDataBase ret = null;

            try
            {
                ret = this.ChartDef.GetDefaultDriveData(in_UnitType, in_nUnitNo);
                if (ret == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // 直上に作成するときに開始時刻が 0.9999999.. となんか中途半端な時刻を示している場合があるので少し調整
                ret.UpdateStartTime(in_dcStartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Edits the gap between a linked pair with the timer dialog and, when the gap changes,
        /// registers one CLinkModify that moves the destination drive and re-points the link at the
        /// drive's new start time. in_dcDistance, when given, is added to the current gap and
        /// passed to the dialog as a fourth value; cancel or an unchanged gap registers nothing.
        /// </summary>
        public void EditLinkTimer(CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData, decimal? in_dcDistance = null)
        {
            ChartPageInfo pageInfo;
            CDriveDataBase srcDrive, dstDrive;
            Dialogs.TimerSetDlg timerSetDialog;

            decimal timerMoved = 0;
            CDriveModify dstDriveModify = null;

            try
            {
                // リンク元ドライブのその開始時刻に存在するのを取得
                pageInfo.UnitType = in_SrcLinkCommandData.UnitType;
                pageInfo.UnitNo = in_SrcLinkCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;

                srcDrive = this.ChartDef.GetDriveData(pageInfo, in_SrcLinkCommandData.StartTime);
                if (srcDrive == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // リンク先ドライブのその開始時刻に存在するのを取得
                pageInfo.UnitType = in_DstLinkCommandData.UnitType;
                pageInfo.UnitNo = in_DstLinkCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                dstDrive = this.ChartDef.GetDriveData(pageInfo, in_DstLinkCommandData.StartTime);
                if (dstDrive == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                decimal? orgDif = null;
                if (in_dcDistance != null)
                {
                    // A gap of 0.5 and a distance of 0.2 pass 0.7 to the dialog.
                    orgDif = dstDrive.StartTime - srcDrive.EndTime + in_dcDistance;
                }

                // 移動させる時間設定ダイアログが表示される
                timerSetDialog = new Dialogs.TimerSetDlg();
                timerSetDialog.SetDriveData(pageInfo, dstDrive, dstDrive.StartTime - srcDrive.EndTime, orgDif);

                timerSetDialog.Owner = Application.Current.MainWindow;

                bool? nRetDiagOK = timerSetDialog.ShowDialog();

                // 変更中止
                if (nRetDiagOK == false)
                {
                    return;
                }

                // もしも時間変化していなかったら、何もせず終了
                timerMoved = timerSetDialog.GetTimer() - (dstDrive.StartTime - srcDrive.EndTime);
                if (timerMoved == 0)
                {
                    return;
                }
   
                // === 編集処理に行く場合 ===
                // リンク先ドライブの移動データを作り
                dstDriveModify = new CDriveModify();
                dstDriveModify.UnitType = in_DstLinkCommandData.UnitType;
                dstDriveModify.UnitNo = in_DstLinkCommandData.UnitNo;
                dstDriveModify.ChartPageNo = this.ChartPageNo;
                dstDriveModify.BefDriveData = dstDrive.Clone();
                dstDriveModify.AftDriveData = timerSetDialog.GetDriveData();

                // リンク元ドライブへの参照を指定先に付ける
                CLinkModify linkModify = new CLinkModify();
                // The link change carries the drive move as DriveModifyCommand, and its after
                // destination takes the moved drive's start time, so the link keeps pointing at
                // the drive after the move.
                linkModify.ChartPageNo = this.ChartPageNo;
                linkModify.SrcLinkData = in_SrcLinkCommandData.Clone();
                linkModify.BefDstLinkData = in_DstLinkCommandData.Clone();
                linkModify.AftDstLinkData = in_DstLinkCommandData.Clone();

                // この命令の開始時刻を直前に移動時刻にする必要がある。こいつも上書きする。
                linkModify.AftDstLinkData.StartTime = dstDriveModify.AftDriveData.StartTime;

                linkModify.DriveModifyCommand = dstDriveModify;

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(linkModify);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Registers an undoable delete of the link after checking that both of its drives exist on
        /// this page.
        /// </summary>
        private void RemoveLinkData(CLinkCommandData in_SrcCommandData, CLinkCommandData in_DstCommandData)
        {
            try
            {
                ChartPageInfo pageInfo;

                pageInfo.UnitType = in_SrcCommandData.UnitType;
                pageInfo.UnitNo = in_SrcCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                if (!this.ChartDef.IsExistDriveData(pageInfo, in_SrcCommandData.StartTime))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                pageInfo.UnitType = in_DstCommandData.UnitType;
                pageInfo.UnitNo = in_DstCommandData.UnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                if (!this.ChartDef.IsExistDriveData(pageInfo, in_DstCommandData.StartTime))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                CLinkAddDelete linkDeleteCommand = new CLinkAddDelete(EditTypes.Delete);
                linkDeleteCommand.ChartPageNo = this.ChartPageNo;
                linkDeleteCommand.SrcCommandData = in_SrcCommandData.Clone();
                linkDeleteCommand.DstCommandData = in_DstCommandData.Clone();

                CUndoRedoManager.GetInstance().Regist(linkDeleteCommand);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

        }

        /// <summary>
        /// Returns a drive point, start or end per in_DriveTimeType, in chart-area coordinates: the
        /// item computes it including its header, the header width is subtracted and the heights of
        /// all rows above the unit are added. With rows of 120 and 80 px above, a point 40 px into
        /// the third row ends up at Y 240. Unknown units raise PARAM_ERR.
        /// </summary>
        public Point GetDrivePosition(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            IUnitListItem unitListItem;
            Point ret = new Point();

            try
            {
                // 目的のユニットの情報を取得
                unitListItem = this.GetUnitListItem(in_UnitType, in_nUnitNo);
                if (unitListItem == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                ret = unitListItem.GetDrivePosition(in_dcStartTime, in_DriveTimeType);

                // ヘッダベースで作られてるので、チャート領域にあたるほうにはヘッダー幅を引いて整合性を取る
                ret.Offset(- this.uiHeaderColumnDef2.Width.Value, 0);

                // 行の下端を計算
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (unitListItemInfo.UnitListItem == unitListItem)
                    {
                        break;
                    }
                    ret.Offset(0, unitListItemInfo.RowDef.Height.Value);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Y of the unit's center line at the given time in list coordinates: the item's own value
        /// plus the heights of the rows above it, with no X adjustment.
        /// </summary>
        public double GetCenterLineYPosition(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcTime)
        {
            double ret = 0;

            try
            {
                // 目的のユニットの情報を取得
                IUnitListItem unitListItem = this.GetUnitListItem(in_UnitType, in_nUnitNo);
                if (unitListItem == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // まず目的のユニットの中の座標を計算し
                ret = unitListItem.GetCenterLineYPosition(in_dcTime);

                // 目的のユニットより上に存在するユニットの高さを足してドライブの下端の座標を計算
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (unitListItemInfo.UnitListItem == unitListItem)
                    {
                        break;
                    }
                    ret += unitListItemInfo.RowDef.Height.Value;
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Positions one arrow and its belt from the source drive's end to the destination drive's
        /// start. The arrow is collapsed when the source point lies more than 100 px outside the
        /// chart area, the same margin as the window UpdateLink collects links from.
        /// </summary>
        private void UpdateLinkArrowPosition(LinkArrow in_LinkArrow)
        {
            try
            {
                if (   (in_LinkArrow == null)
                    || (in_LinkArrow.SrcDriveData == null)
                    || (in_LinkArrow.DstDriveData == null))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                Point SrcPoint;
                Point DstPoint;
                List<Point> localPointList = new List<Point>();

                SrcPoint = this.GetDrivePosition(in_LinkArrow.SrcDriveData.UnitType, in_LinkArrow.SrcDriveData.UnitNo
                                                                                   , in_LinkArrow.SrcDriveData.StartTime, DriveTimeTypes.EndTime);

                DstPoint = this.GetDrivePosition(in_LinkArrow.DstDriveData.UnitType, in_LinkArrow.DstDriveData.UnitNo
                                                                                   , in_LinkArrow.DstDriveData.StartTime, DriveTimeTypes.StartTime);

                if (   (SrcPoint.X < -100)
                    || (SrcPoint.X > (this.ChartAreaWidth + 100)))
                {
                    // 開始ポイントが表示領域外にある場合は非表示
                    in_LinkArrow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // 開始ポイントが表示領域内にある場合、普通に描画
                    in_LinkArrow.SetPosition(SrcPoint, DstPoint.Y);

                    in_LinkArrow.Visibility = Visibility.Visible;
                }

                // Timer Belt の描画
                if (in_LinkArrow.TimerPolygon != null)
                {
                    // The belt is a rectangle from the source X to the destination X, reaching
                    // TimerBelt_Height pixels up from the destination Y, so its length shows the
                    // gap in time; it is clipped to the canvas area padded by 100 px on each side.
                    localPointList.Add(new Point(SrcPoint.X, DstPoint.Y));
                    localPointList.Add(new Point(SrcPoint.X, DstPoint.Y - TimerBelt_Height));
                    localPointList.Add(new Point(DstPoint.X, DstPoint.Y - TimerBelt_Height));
                    localPointList.Add(new Point(DstPoint.X, DstPoint.Y));

                    // Rect normalizes the corners, so the width is never negative here; a zero
                    // height, as before the link area has been laid out, collapses the belt
                    // instead of clipping it to an empty area.
                    Rect canvasRect = new Rect(new Point(-100, 0), new Point(this.ChartAreaWidth + 100, this.uiLinkArea.ActualHeight));
                    if (   (canvasRect.Width <= 0)
                        || (canvasRect.Height <= 0))
                    {
                        // Canvas の表示領域自体の長さに 0以下の部分がある場合は 表示しないようにする
                        in_LinkArrow.TimerPolygon.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        CCommon.SetPolygonPointsWithClips(in_LinkArrow.TimerPolygon, localPointList, canvasRect);
                    }
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Redraws the in-progress arrow for the current mouse position while in link-creation
        /// mode. The row under the mouse decides the target: the first drive in it after the source
        /// end becomes the destination if it accepts links. If the row has no such drive but can
        /// take a new default drive at the source end, that drive is previewed and becomes a
        /// placeholder destination. Otherwise the arrow just follows the mouse with no destination,
        /// which makes EndCreateLink restore the old link or do nothing.
        /// </summary>
        public void UpdateCreateLinkArrow()
        {
                Point ClickedPoint;
                double yPoint;

                ChartPageInfo pageInfo;
                // Only the page number is set here; unit type and number are filled in before each
                // use below.
                pageInfo.ChartPageNo = this.ChartPageNo;

                bool bReturn = false;
                CLinkCommandData newDstDriveData = null;

            try
            {
                if (!this.IsCreateLinkMode)
                {
                    return;
                }

                // Previews from the previous mouse position are hidden first, so at most one
                // placeholder is shown.
                foreach (UnitListItemInfo info in this.UnitListItemList)
                {
                    info.UnitListItem.HideDrivePreview();
                }

                ClickedPoint = Mouse.GetPosition(this.uiCreateLinkArea);
                yPoint = ClickedPoint.Y;

                foreach (UnitListItemInfo info in this.UnitListItemList)
                {
                    FrameworkElement OwnElem;
                    Point ItemClickPoint;
                    Rect OwnArea;

                    CDriveDataBase srcDrive;
                    CDriveDataBase dstDrive = null;

                    OwnElem = info.UnitListItem as FrameworkElement;

                    if (OwnElem != null)
                    {   
                        // The mouse point is translated into each item's coordinates and tested
                        // against its bounds; the first row that contains it ends the search.
                        ItemClickPoint = this.uiCreateLinkArea.TranslatePoint(ClickedPoint, OwnElem);
                        OwnArea = new Rect(new Size(OwnElem.ActualWidth, OwnElem.ActualHeight));

                        if (OwnArea.Contains(ItemClickPoint))
                        {
                            // 自分自身へのドロップならスルー
                            if (   (this.uiCreateProcLinkArrow.SrcDriveData.UnitType == info.UnitListItem.UnitType)
                                && (this.uiCreateProcLinkArrow.SrcDriveData.UnitNo == info.UnitListItem.UnitNo)
                                )
                            {
                                break;
                            }

                            // The source drive is looked up again on each move, and the candidate
                            // destination is the first drive in the target row after the source's
                            // end.
                            pageInfo.UnitType = this.uiCreateProcLinkArrow.SrcDriveData.UnitType;
                            pageInfo.UnitNo = this.uiCreateProcLinkArrow.SrcDriveData.UnitNo;
                            srcDrive = this.ChartDef.GetDriveData(pageInfo, this.uiCreateProcLinkArrow.SrcDriveData.StartTime);
                            // ユニットがDrop先にあるかをとりあえず探す
                            dstDrive = CDriveDataBase.GetJustAfterDriveData(
                                                        info.UnitListItem.DriveDataList,
                                                        srcDrive.EndTime
                                                      );
                            
                            // ユニットが発見できたならば、リンクアローを特定している
                            if (dstDrive != null)
                            {
                                pageInfo.UnitType = info.UnitListItem.UnitType;
                                pageInfo.UnitNo = info.UnitListItem.UnitNo;
                                // ただし、リンク先に指定可能か確認
                                if(!ChartDef.IsCanConnectLinkDriver(pageInfo, dstDrive.StartTime))
                                {
                                    // 指定できないならば、ドロップ先が存在しない扱いにして操作
                                    dstDrive = null;
                                    break;
                                }

                                // Only a connectable existing drive fixes both ends of the arrow;
                                // the belt is drawn, and bReturn skips the mouse-following path
                                // below.
                                this.uiCreateProcLinkArrow.DstDriveData = new CLinkCommandData();
                                this.uiCreateProcLinkArrow.DstDriveData.UnitType = info.UnitListItem.UnitType;
                                this.uiCreateProcLinkArrow.DstDriveData.UnitNo = info.UnitListItem.UnitNo;
                                this.uiCreateProcLinkArrow.DstDriveData.StartTime = dstDrive.StartTime;
                                
                                UpdateLinkArrowPosition(this.uiCreateProcLinkArrow);

                                bReturn = true;
                            }
                            else if (this.ChartDef.IsCanConnectLinkDriver(info.UnitListItem.UnitType)
                                  && this.IsCanInsertDefaultDrive(info.UnitListItem.UnitType, info.UnitListItem.UnitNo, srcDrive.EndTime))
                            {
                                // No drive after the source end: when the unit type accepts links
                                // and a default drive fits at the source end, that drive is
                                // previewed in placeholder style, becomes the pending destination,
                                // and the arrow is aimed at the row's center line at that time
                                // instead of the mouse Y.
                                dstDrive = this.GetDefaultDrivetData(info.UnitListItem.UnitType, info.UnitListItem.UnitNo, srcDrive.EndTime);
                                info.UnitListItem.ShowDrivePreview(dstDrive, true, true);

                                newDstDriveData = new CLinkCommandData(info.UnitListItem.UnitType, info.UnitListItem.UnitNo, srcDrive.EndTime);
                                yPoint = this.GetCenterLineYPosition(info.UnitListItem.UnitType, info.UnitListItem.UnitNo, srcDrive.EndTime);
                            }
                            break;
                        }
                    }
                }

                if (bReturn)
                {
                    // ドロップ先が見つかっているので、ここで抜ける
                    return;
                }

                // ここからは既存のドロップ先が見つからなかった場合の処理
                this.uiCreateProcTimerPolygon.Visibility = Visibility.Collapsed;

                // newDstDriveData is null unless a placeholder was set, so moving over empty space
                // or the source row clears a destination found on an earlier move, and a click
                // then ends without a new link.
                this.uiCreateProcLinkArrow.DstDriveData = newDstDriveData;
                // Without a fixed destination the belt stays hidden and the arrow runs from the
                // source end to yPoint, which is the mouse Y or the placeholder's center line.
                Point SrcPoint = this.GetDrivePosition(this.uiCreateProcLinkArrow.SrcDriveData.UnitType, this.uiCreateProcLinkArrow.SrcDriveData.UnitNo
                                                                                   , this.uiCreateProcLinkArrow.SrcDriveData.StartTime, DriveTimeTypes.EndTime);
                
                // 範囲外の場合
                if (   (SrcPoint.X < -100)
                    || (SrcPoint.X > (this.ChartAreaWidth + 100)))
                {
                    // 完全に消す
                    this.uiCreateProcLinkArrow.Visibility = Visibility.Collapsed;
                    return;
                }

                // Y座標は合わせるが、Timer指標は非表示
                this.uiCreateProcLinkArrow.SetPosition(SrcPoint, yPoint);

                this.uiCreateProcLinkArrow.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Tells whether the unit's default drive, moved to in_dcStartTime, could be inserted on
        /// this page.
        /// </summary>
        private bool IsCanInsertDefaultDrive(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime)
        {
            bool ret = false;

            CDriveDataBase defaultData = null;
            ChartPageInfo pageInfo;
            pageInfo = new ChartPageInfo();

            try
            {
                defaultData = this.GetDefaultDrivetData(in_UnitType, in_nUnitNo, in_dcStartTime);
                if (defaultData == null)
                {
                    goto EXIT_POINT;
                }
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;
                ret = this.ChartDef.IsCanInsertDrive(pageInfo, defaultData);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// Entering the overlay shows the in-progress arrow and belt; the next mouse move collapses
        /// the belt again unless a real destination is under the mouse.
        /// </summary>
        private void uiCreateLinkArea_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                this.uiCreateProcLinkArrow.Visibility = Visibility.Visible;
                this.uiCreateProcLinkArrow.TimerPolygon.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Leaving the overlay hides the arrow and belt until the mouse returns.
        /// </summary>
        private void uiCreateLinkArea_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.uiCreateProcLinkArrow.Visibility = Visibility.Collapsed;
                this.uiCreateProcLinkArrow.TimerPolygon.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiCreateLinkArea_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                this.UpdateCreateLinkArrow();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Releasing the left button over the overlay commits the link to the destination
        /// UpdateCreateLinkArrow set last.
        /// </summary>
        private void uiCreateLinkArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.EndCreateLink(false);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Context menu: re-attach the right-clicked link. The arrow must still be in the pool,
        /// since the pool can shrink between the right click and the menu choice.
        /// </summary>
        private void uiMenuItem_ReLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LinkArrow linkArrow = this.ContextMenuParent as LinkArrow;
                if (   (linkArrow == null)
                    || (this.LinkArrowList.IndexOf(linkArrow) < 0)
                    )
                {
                    return;
                }

                // リンク再選択処理
                this.StartCreateLink(linkArrow.SrcDriveData, linkArrow.DstDriveData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Context menu: edit the timer of the right-clicked link, with the same check that the
        /// arrow is still pooled.
        /// </summary>
        private void uiMenuItem_EditTimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LinkArrow linkArrow = this.ContextMenuParent as LinkArrow;
                if (   (linkArrow == null)
                    || (this.LinkArrowList.IndexOf(linkArrow) < 0)
                    )
                {
                    return;
                }

                // リンク時間編集ダイアログボックス処理
                this.EditLinkTimer(linkArrow.SrcDriveData, linkArrow.DstDriveData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Context menu: delete the right-clicked link through the undo manager.
        /// </summary>
        private void uiMenuItem_DeleteLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LinkArrow linkArrow = this.ContextMenuParent as LinkArrow;
                if (   (linkArrow == null)
                    || (this.LinkArrowList.IndexOf(linkArrow) < 0)
                    )
                {
                    return;
                }

                // リンク削除処理
                this.RemoveLinkData(linkArrow.SrcDriveData, linkArrow.DstDriveData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Places the hold, end and current-time lines at the pixel of their times in the current
        /// view; a line more than 100 px outside the chart column is collapsed. The hold line shows
        /// only while online and then uses the first hold time of the project chart model from
        /// CData, not of this page's ChartDef.
        /// </summary>
        private void UpdateLines()
        {
            try
            {
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                ChartConfigInfo configInfo = new ChartConfigInfo();
                configInfo.TimeScale = this.TimeScale;
                configInfo.ViewScale = this.ViewScale;
                configInfo.ViewStartTime = this.ViewStartTime;

                // ホールド時刻
                if (!CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    this.uiHoldLine.Visibility = Visibility.Collapsed;
                }
                else if (CData.GetInstance().ProjectData.ChartDef.HoldTimes.Count <= 0)
                {
                    this.uiHoldLine.Visibility = Visibility.Collapsed;
                }
                else
                {
                    decimal holdTime = CData.GetInstance().ProjectData.ChartDef.HoldTimes[0];
                    double holdPixel = CCommon.TimeToXPositionOnChart(configInfo, holdTime);

                    if (   (holdPixel < -100)
                        || (holdPixel > this.uiChartColumnDef.ActualWidth + 100))
                    {
                        this.uiHoldLine.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.uiHoldLine.SetValue(Canvas.LeftProperty, holdPixel);
                        this.uiHoldLine.Visibility = Visibility.Visible;
                    }
                }

                // 終了時刻
                if (CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    // While online the end line is tied to the chart cycle; offline it keeps the
                    // position set last, or stays hidden when none was set.
                    this.EndLine_Pos = this.ChartDef.ChartCycle;
                }

                if (this.EndLine_Pos == null)
                {
                    this.uiEndLine.Visibility = Visibility.Collapsed;
                }
                else
                {
                    decimal LineTime = this.EndLine_Pos.Value;
                    double linePixel = CCommon.TimeToXPositionOnChart(configInfo, LineTime);

                    if (   (linePixel < -100)
                        || (linePixel > this.uiChartColumnDef.ActualWidth + 100))
                    {
                        this.uiEndLine.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.uiEndLine.SetValue(Canvas.LeftProperty, linePixel);
                        this.uiEndLine.Visibility = Visibility.Visible;
                    }
                }

                // 時刻
                if (CFunctionManager.GetInstance().GetStatus(StatusValue.Online) && this.CurrentValue != null)
                {
                    configInfo.TimeScale = this.TimeScale;
                    configInfo.ViewScale = this.ViewScale;
                    configInfo.ViewStartTime = this.ViewStartTime;

                    // The time line is updated only while online with a known time; hiding it when
                    // going offline is done by UpdateCurrentValueStatus.
                    double TimeLinePos = CCommon.TimeToXPositionOnChart(configInfo, this.CurrentValue.Value);

                    if (   (TimeLinePos < -100)
                        || (TimeLinePos > this.uiChartColumnDef.ActualWidth + 100))
                    {
                        this.uiTimeLine.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.uiTimeLine.SetValue(Canvas.LeftProperty, TimeLinePos);
                        this.uiTimeLine.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A cycle offset change moves the end line to the chart cycle, which makes it visible
        /// offline too, and redraws.
        /// </summary>
        private void ChartDef_ChartCycleOffsetChanged(decimal in_dcOffset)
        {
            try
            {
                this.EndLine_Pos = this.ChartDef.ChartCycle;

                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Hold times affect only the hold line, so only the lines are redrawn.
        /// </summary>
        private void ChartDef_HoldTimesModified()
        {
            try
            {
                this.UpdateLines();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// The target time line appears when the mouse enters the control; UnitList_MouseMove hides
        /// it while the mouse is outside the chart area.
        /// </summary>
        private void UnitList_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                this.uiTargetTimeLine.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void UnitList_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.uiTargetTimeLine.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Moves the target time line to the mouse X, measured in uiLineArea, while the mouse is
        /// inside uiChartArea_Dummy.
        /// </summary>
        private void UnitList_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point MousePosition = e.GetPosition(this.uiChartArea_Dummy);

                Rect UnitArea = new Rect(new Size(this.uiChartArea_Dummy.ActualWidth, this.uiChartArea_Dummy.ActualHeight));
                if (!UnitArea.Contains(MousePosition))
                {
                    this.uiTargetTimeLine.Visibility = Visibility.Collapsed;
                    return;
                }

                double XPos = e.GetPosition(this.uiLineArea).X;
                this.uiTargetTimeLine.SetValue(Canvas.LeftProperty, XPos);
                this.uiTargetTimeLine.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private enum AutoScrollDirections
        {
            Up = 0,
            Down,
        }

        /// <summary>
        /// Starts scrolling in the given direction, keeping a running thread when its direction
        /// already matches and aborting it otherwise. The thread is a background thread, so it does
        /// not keep the process alive.
        /// </summary>
        private void StartAutoScrollThread(AutoScrollDirections in_direction)
        {
            try
            {
                if (AutoScrollThread != null)
                {
                    if (this.AutoScrollDirection == in_direction)
                    {
                        return;
                    }

                    this.AutoScrollThread.Abort();
                    this.AutoScrollThread = null;
                }

                this.AutoScrollThread = new Thread(new ThreadStart(this.AutoScrollThreadProc));
                this.AutoScrollThread.IsBackground = true;
                this.AutoScrollDirection = in_direction;
                this.AutoScrollThread.Start();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Waits 500 ms, then posts LineUp or LineDown to the scroll viewer's dispatcher every 100
        /// ms until the thread is aborted. The scrolling itself runs on the UI thread through
        /// BeginInvoke; holding a row in an edge band for 2 s gives about 15 steps.
        /// </summary>
        private void AutoScrollThreadProc()
        {
            try
            {
                Thread.Sleep(500);

                while (true)
                {
                    Action lineAction = null;

                    switch (this.AutoScrollDirection)
                    {
                        case AutoScrollDirections.Up:
                            lineAction = this.uiUnitListScrollViewer.LineUp;
                            break;
                        case AutoScrollDirections.Down:
                            lineAction = this.uiUnitListScrollViewer.LineDown;
                            break;
                    }
                    this.uiUnitListScrollViewer.Dispatcher.BeginInvoke(lineAction);

                    Thread.Sleep(100);
                }
            }
            catch(Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Tests whether a screen point falls inside an item's own bounds by converting it with
        /// PointFromScreen, which requires the element to be shown in a window. An item that is not
        /// a FrameworkElement raises NG.
        /// </summary>
        public static bool HitTestUnitListItem(IUnitListItemBase in_UnitListItem, Point in_ScreenPosition)
        {
            bool ret = false;

            try
            {
                FrameworkElement element = in_UnitListItem as FrameworkElement;
                if (element == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                Rect result = new Rect(new Size(element.ActualWidth, element.ActualHeight));

                ret = result.Contains(element.PointFromScreen(in_ScreenPosition));
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return ret;
        }

        /// <summary>
        /// Finds the row under a screen point, checking unit rows in order and then the add row;
        /// null when neither is hit.
        /// </summary>
        private IUnitListItemBase GetUnitListItemFromScreenPosition(Point in_ScreenPosition)
        {
            IUnitListItemBase retUnitListItem = null;

            try
            {
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (HitTestUnitListItem(unitListItemInfo.UnitListItem, in_ScreenPosition))
                    {
                        retUnitListItem = unitListItemInfo.UnitListItem;
                        break;
                    }
                }
                if (retUnitListItem != null)
                {
                    goto EXIT_POINT;
                }

                if (HitTestUnitListItem(this.uiListItem_Add, in_ScreenPosition))
                {
                    retUnitListItem = this.uiListItem_Add;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return retUnitListItem;
        }

        /// <summary>
        /// Converts a screen point to the row number a dragged unit would be inserted at: the add
        /// row means after the last unit, and a unit row means before it, or after it when the
        /// point is in its lower half. In row 2 with a height of 100, Y 70 gives 3. Returns -1 when
        /// no row is hit.
        /// </summary>
        private int GetUnitListItemInsertIndexNo(Point in_ScreenPosition)
        {
            int ret = -1;
            IUnitListItemBase unitListItemBase = null;
            IUnitListItem unitListItem = null;
            FrameworkElement element = null;

            try
            {
                unitListItemBase = this.GetUnitListItemFromScreenPosition(in_ScreenPosition);
                if (unitListItemBase == null)
                {
                    goto EXIT_POINT;
                }

                // UnitListItemの [+ボタン] にマウスがあたってる場合は末尾に挿入位置を合わせる
                if (unitListItemBase == this.uiListItem_Add)
                {
                    ret = this.UnitDefList.Count;
                    goto EXIT_POINT;
                }

                unitListItem = unitListItemBase as IUnitListItem;
                element = unitListItemBase as FrameworkElement;
                if ((unitListItem == null) || (element == null))
                {
                    goto EXIT_POINT;
                }

                Point point = element.PointFromScreen(in_ScreenPosition);
                ret = this.GetUnitRowNo(unitListItem.UnitDef);
                if (element.ActualHeight / 2 < point.Y)
                {
                    ret ++;
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// Shows the insert marker on the given grid row, or hides it for a negative value.
        /// Removing it and adding it back as the last child puts it above the unit rows in z-order.
        /// </summary>
        private void SetInsertPosMarker(int in_nInsertPos)
        {
            try
            {
                if (in_nInsertPos < 0)
                {
                    this.uiInsertMarker.Visibility = Visibility.Collapsed;
                    return;
                }

                // 位置が変わった場合、新しい位置の上にしたい
                this.uiInsertMarker.SetValue(Grid.RowProperty, in_nInsertPos);

                // 新しい位置より後に居ると、下に潜る
                this.uiUnitListGrid.Children.Remove(this.uiInsertMarker);
                this.uiUnitListGrid.Children.Insert(this.uiUnitListGrid.Children.Count, this.uiInsertMarker);
                
                this.uiInsertMarker.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A row drag begins: auto-scroll is stopped, the previous drop point forgotten and the
        /// overlay that receives DragOver and Drop shown.
        /// </summary>
        private void UnitListItem_DragStart(Object in_sender)
        {
            try
            {
                if (this.AutoScrollThread != null)
                {
                    this.AutoScrollThread.Abort();
                    this.AutoScrollThread = null;
                }

                this.DropMousePosition = null;

                this.uiUnitListItemDragArea.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Finishes a row drag. The overlay is hidden and auto-scroll stopped in every case, and
        /// the finally block hides the insert marker. When a drop point exists, moving down
        /// decrements the insert index because removing the source shifts later rows up: row 1
        /// dropped in the lower half of row 3 gives index 4 and target 3. An unchanged row number
        /// registers nothing.
        /// </summary>
        private void UnitListItem_DragEnd(Object in_sender)
        {
            IUnitListItem srcUnitListItem;
            Point dropMousePosition;
            int nSrcUnitRowNo = -1;
            int nDstUnitRowNo = -1;

            try
            {
                if (this.AutoScrollThread != null)
                {
                    this.AutoScrollThread.Abort();
                    this.AutoScrollThread = null;
                }

                this.uiUnitListItemDragArea.Visibility = Visibility.Collapsed;

                // ドラッグ時にリストアイテムがドロップされていない場合
                if (this.DropMousePosition == null)
                {
                    return;
                }
                dropMousePosition = this.DropMousePosition.Value;

                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                srcUnitListItem = in_sender as IUnitListItem;
                if (srcUnitListItem == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                nSrcUnitRowNo = this.GetUnitRowNo(srcUnitListItem.UnitDef);
                if (nSrcUnitRowNo < 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                nDstUnitRowNo = GetUnitListItemInsertIndexNo(dropMousePosition);
                if (nDstUnitRowNo < 0)
                {
                    return;
                }

                if (nSrcUnitRowNo < nDstUnitRowNo)
                {
                    nDstUnitRowNo--;
                }

                // ユニットの位置に変化がない場合
                if (nSrcUnitRowNo == nDstUnitRowNo)
                {
                    return;
                }

                // ユニットの位置を指定位置に変更
                this.SetUnitRowNo(nSrcUnitRowNo, nDstUnitRowNo);
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
            finally
            {
                this.SetInsertPosMarker(-1);
            }
        }

        /// <summary>
        /// Registers an undoable move of a unit from one row number to another; both must lie from
        /// 0 to GetNewUnitRowNo() - 1 and differ, otherwise PARAM_ERR is raised.
        /// </summary>
        private void SetUnitRowNo(int nBefUnitRowNo, int nAftUnitRowNo)
        {
            try
            {
                if (   (nBefUnitRowNo < 0)
                    || (nBefUnitRowNo >= this.ChartDef.GetNewUnitRowNo())
                    || (nAftUnitRowNo < 0)
                    || (nAftUnitRowNo >= this.ChartDef.GetNewUnitRowNo())
                    || (nBefUnitRowNo == nAftUnitRowNo))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                CUnitModifyUnitRowNo unitModifyUnitRowNo = new CUnitModifyUnitRowNo();
                unitModifyUnitRowNo.BefUnitRowNo = nBefUnitRowNo;
                unitModifyUnitRowNo.AftUnitRowNo = nAftUnitRowNo;

                CUndoRedoManager.GetInstance().Regist(unitModifyUnitRowNo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Handles drag feedback over the overlay. Top and bottom bands of 30 px start auto-scroll
        /// up or down, and the middle stops it. Only IUnitListItem data is accepted. Positions that
        /// would not move the unit are refused: for row 2, insert indices 2 and 3 both leave it in
        /// place, while 4 shows the marker on row 4 with a Move effect. The finally block updates
        /// the marker, hiding it for every refused case.
        /// </summary>
        private void uiUnitListItemDragArea_DragOver(object in_sender, DragEventArgs in_e)
        {
            IUnitListItem srcUnitListItem;
            Point cursorMousePosition;
            Rect upperRect;
            Rect lowerRect;
            int nSrcUnitRowNo = -1;
            int nInsertIndex = -1;
            int nInsertPos = -1;

            try
            {
                // Effects default to None and the event is marked handled, so every early return
                // below shows a no-drop cursor.
                in_e.Effects = DragDropEffects.None;
                in_e.Handled = true;

                cursorMousePosition = in_e.GetPosition(this.uiUnitListItemDragArea);
                upperRect = new Rect(new Size(this.uiUnitListItemDragArea.ActualWidth, 30));
                lowerRect = new Rect(new Point(0, this.uiUnitListItemDragArea.ActualHeight - 30)
                                   , new Point(this.uiUnitListItemDragArea.ActualWidth, this.uiUnitListItemDragArea.ActualHeight));

                // UP
                if (upperRect.Contains(cursorMousePosition))
                {
                    this.StartAutoScrollThread(AutoScrollDirections.Up);
                }
                // DOWN
                else if (lowerRect.Contains(cursorMousePosition))
                {
                    this.StartAutoScrollThread(AutoScrollDirections.Down);
                }
                // NORMAL
                else
                {
                    if (this.AutoScrollThread != null)
                    {
                        this.AutoScrollThread.Abort();
                        this.AutoScrollThread = null;
                    }
                }

                // UnitのItem以外を引っ張ってきたものはいらない
                srcUnitListItem = in_e.Data.GetData(typeof(IUnitListItem)) as IUnitListItem;
                if (srcUnitListItem == null)
                {
                    return;
                }

                // 引っ張ってきたUnit対しての操作でなければ処理を止める
                nSrcUnitRowNo = this.GetUnitRowNo(srcUnitListItem.UnitDef);
                if (nSrcUnitRowNo < 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The overlay point is converted to screen coordinates, since the insert lookup
                // hit-tests rows with screen points.
                nInsertIndex = this.GetUnitListItemInsertIndexNo(this.uiUnitListItemDragArea.PointToScreen(cursorMousePosition));
                if (nInsertIndex < 0)
                {
                    return;
                }

                // ユニットを上に持っていく場合は、1つ上 or 変化無しの時は止める
                if (nSrcUnitRowNo < nInsertIndex)
                {
                    if (nSrcUnitRowNo == nInsertIndex - 1)
                    {
                        return;
                    }
                }
                // ユニットを下に持っていく場合は、変化無しの時止める
                else
                {
                    if (nSrcUnitRowNo == nInsertIndex)
                    {
                        return;
                    }
                }

                in_e.Effects = DragDropEffects.Move;

                nInsertPos = nInsertIndex;
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }
            finally
            {
                this.SetInsertPosMarker(nInsertPos);
            }
        }

        private void uiUnitListItemDragArea_DragLeave(object sender, DragEventArgs e)
        {
            try
            {
                this.SetInsertPosMarker(-1);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Only the drop point is recorded; the reorder runs in UnitListItem_DragEnd, which reads
        /// it.
        /// </summary>
        private void uiUnitListItemDragArea_Drop(object sender, DragEventArgs e)
        {
            try
            {
                this.DropMousePosition = this.PointToScreen(e.GetPosition(this));
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A row order change rebuilds the rows in the new order.
        /// </summary>
        private void ChartDef_ModifyUnitRowNo(int in_nOldUnitRowNo, int in_nNewUnitRowNo)
        {
            try
            {
                this.UpdateUnitList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Finds a row bundle by splitter reference; null when the splitter does not belong to a
        /// current row.
        /// </summary>
        private UnitListItemInfo? GetUnitListItemInfoByGridSplitter(GridSplitter in_GridSplitter)
        {
            UnitListItemInfo? ret = null;

            try
            {
                foreach (UnitListItemInfo unitListItemInfo in this.UnitListItemList)
                {
                    if (unitListItemInfo.GridSplitter == in_GridSplitter)
                    {
                        ret = unitListItemInfo;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Saves a splitter resize as an undoable unit change, ignoring a zero vertical change.
        /// Both copies come from the unit definition, which still has the old height; only the
        /// after copy takes the new height from the RowDefinition.
        /// </summary>
        private void UnitListItem_GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            GridSplitter target = null;
            UnitListItemInfo? unitListItemInfo;
            CUnitModify unitModify = null;

            try
            {
                // なんか変更がなかった場合
                if (e.VerticalChange == 0)
                {
                    return;
                }

                target = e.OriginalSource as GridSplitter;
                if (target == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                unitListItemInfo = this.GetUnitListItemInfoByGridSplitter(target);
                if (unitListItemInfo == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                unitModify = new CUnitModify();
                unitModify.UnitType = unitListItemInfo.Value.UnitListItem.UnitType;
                unitModify.UnitNo = unitListItemInfo.Value.UnitListItem.UnitNo;
                unitModify.BefUnitDef = unitListItemInfo.Value.UnitListItem.UnitDef.Clone(false);
                unitModify.AftUnitDef = unitListItemInfo.Value.UnitListItem.UnitDef.Clone(false);

                unitModify.AftUnitDef.UnitRowHeight = (decimal)unitListItemInfo.Value.RowDef.Height.Value;

                CUndoRedoManager.GetInstance().Regist(unitModify);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Edits a servo unit's start speed and start position in a dialog; only those two values
        /// are compared and stored, so an unchanged pair registers nothing. Non-servo types or
        /// unknown unit numbers raise PARAM_ERR.
        /// </summary>
        public void ShowStartPosDef(UnitTypes in_UnitType, int in_nUnitNo)
        {
            try
            {
                if (in_UnitType != UnitTypes.ServoUnit)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                CServoUnitDef unitDef = this.ChartDef.GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef;
                if (unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                Dialogs.StartPosDefDlg dlg = new Dialogs.StartPosDefDlg();
                dlg.CommandSpeed = unitDef.StartSpeed;
                dlg.CommandUnit = unitDef.CommandUnit;
                dlg.StartPosition = unitDef.StartPosition;

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if (ret == false)
                {
                    return;
                }
                // 変更が無かった場合
                if (   (dlg.CommandSpeed == unitDef.StartSpeed)
                    && (dlg.StartPosition == unitDef.StartPosition))
                {
                    return;
                }

                CUnitModifyStartPosition modify = new CUnitModifyStartPosition();
                modify.UnitType = in_UnitType;
                modify.UnitNo = in_nUnitNo;
                modify.BefStartSpeed = unitDef.StartSpeed;
                modify.BefStartPosition = unitDef.StartPosition;
                modify.AftStartSpeed = dlg.CommandSpeed;
                modify.AftStartPosition = dlg.StartPosition;

                CUndoRedoManager.GetInstance().Regist(modify);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Redraws all of one row after its start position changes.
        /// </summary>
        public void ChartDef_ModifyStartPosition(UnitTypes in_UnitType, int in_nUnitNo)
        {
            try
            {
                IUnitListItem unitListItem = this.GetUnitListItem(in_UnitType, in_nUnitNo);
                unitListItem.UpdateAll();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Fit mode changes scale, start time, scrollbar and selection visibility, so the whole
        /// chart is redrawn.
        /// </summary>
        private void ChartDef_IsFitChanged(bool in_bIsFit)
        {
            try
            {
                this.UpdateCharts();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Default servo definition with unit number, station number and name allocated by the
        /// chart; nothing is added to the chart.
        /// </summary>
        public CServoUnitDef GetDefaultServoUnitDef()
        {
            CServoUnitDef servoUnitDef = null;

            try
            {
                servoUnitDef = new CServoUnitDef();
                servoUnitDef.SetDefaultData();
                servoUnitDef.UnitNo = this.GetNewUnitNo(UnitTypes.ServoUnit);
                servoUnitDef.StationNo = this.GetNewStationNo();
                servoUnitDef.UnitName = this.GetDefaultUnitName(UnitTypes.ServoUnit);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return servoUnitDef;
        }

        /// <summary>
        /// Builds the undo group that adds a servo unit after the last row. When the chart already
        /// has an input or output unit, it also binds the two servo system input signals for the
        /// new unit's station to vacant contacts 9 + 2n and 10 + 2n on station 1, where n is the
        /// number of servo units before the add: the first servo gets 9 and 10, a third one 13 and
        /// 14. A bind is left out when no vacant contact is found.
        /// </summary>
        private CCommandGroup MakeAddServoCommandGroup(CServoUnitDef in_ServoUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);

                // コマンド要素を作成
                CUnitAddDelete unitAddCommand = new CUnitAddDelete(EditTypes.Add);
                unitAddCommand.UnitType = UnitTypes.ServoUnit;
                unitAddCommand.UnitRowNo = this.GetNewUnitRowNo();
                unitAddCommand.UnitNo = in_ServoUnitDef.UnitNo;
                unitAddCommand.UnitDef = in_ServoUnitDef.Clone(false);

                ret.CommandList.Add(unitAddCommand);

                // ServoIOを登録
                if ((ChartDef.GetUnitNum(UnitTypes.InputUnit) > 0) || (ChartDef.GetUnitNum(UnitTypes.OutputUnit) > 0))
                {
                    CChartDef.FVCS_TargetInfo targetInfo;
                    List<ContactSignalInfo> foundSignals;
                    CBindInfo newBindInfo;
                    CBindModify bindModify;

                    int nServoUnitNum = this.ChartDef.GetUnitNum(UnitTypes.ServoUnit);
                    targetInfo = new CChartDef.FVCS_TargetInfo();
                    targetInfo.IsInput = true;
                    targetInfo.DeviceId = null;
                    targetInfo.StationNo = 1;
                    targetInfo.StartSignalNo = (uint)(9 + (nServoUnitNum * 2));
                    targetInfo.SignalCount = 1;
                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                    if (foundSignals.Count >= 1)
                    {
                        newBindInfo = new CBindInfo();
                        newBindInfo.SignalType = SignalTypes.System;
                        newBindInfo.SignalId = "SIGSVI_PMOVn";
                        newBindInfo.SignalSubId = in_ServoUnitDef.StationNo.ToString();
                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                        bindModify = new CBindModify();
                        bindModify.IsInputSignal = true;
                        // In this file an added bind uses Clone(true) as its before state and
                        // Clone(false) as its after state; a removal swaps the two.
                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                        ret.CommandList.Add(bindModify);
                    }

                    targetInfo = new CChartDef.FVCS_TargetInfo();
                    targetInfo.IsInput = true;
                    targetInfo.DeviceId = null;
                    targetInfo.StationNo = 1;
                    targetInfo.StartSignalNo = (uint)(10 + (nServoUnitNum * 2));
                    targetInfo.SignalCount = 1;
                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                    if (foundSignals.Count >= 1)
                    {
                        newBindInfo = new CBindInfo();
                        newBindInfo.SignalType = SignalTypes.System;
                        newBindInfo.SignalId = "SIGSVI_NMOVn";
                        newBindInfo.SignalSubId = in_ServoUnitDef.StationNo.ToString();
                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                        bindModify = new CBindModify();
                        bindModify.IsInputSignal = true;
                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                        ret.CommandList.Add(bindModify);
                    }
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Builds binds for the eight main system input signals from up to eight vacant contacts
        /// starting at 1 on station 1. Each contact number maps to one fixed signal id, a number
        /// outside 1 to 8 raises NG, and an id that is already bound is skipped, so a partly bound
        /// project only gets the missing ones.
        /// </summary>
        private List<CCommand> MakeMainSignalAutoBindCommands()
        {
            List<CCommand> commandList = null;

            try
            {
                commandList = new List<CCommand>();

                // メイン信号を登録
                CChartDef.FVCS_TargetInfo targetInfo;
                targetInfo = new CChartDef.FVCS_TargetInfo();
                targetInfo.IsInput = true;
                targetInfo.DeviceId = null;
                targetInfo.StationNo = 1;
                targetInfo.StartSignalNo = 1;
                targetInfo.SignalCount = 8;
                List<ContactSignalInfo> foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 8);

                foreach (ContactSignalInfo signal in foundSignals)
                {
                    string signalId = "";

                    switch (signal.SignalNo)
                    {
                        case 1: signalId = "SIGI_START"; break;
                        case 2: signalId = "SIGI_RESET"; break;
                        case 3: signalId = "SIGI_HOLD"; break;
                        case 4: signalId = "SIGI_JOG_STEP"; break;
                        case 5: signalId = "SIGI_OVR25"; break;
                        case 6: signalId = "SIGI_OVR50"; break;
                        case 7: signalId = "SIGI_ALL_AX_SVON"; break;
                        case 8: signalId = "SIGI_ALL_AX_HOME"; break;
                        default:
                            CMAException.ThrowMAException(MAWErrorCode.NG);
                            break;
                    }

                    // まだ装置割付がされてない場合
                    if (this.ChartDef.GetBindInfo(true, SignalTypes.System, signalId, "") == null)
                    {
                        CBindInfo newBindInfo = new CBindInfo();
                        newBindInfo.SignalType = SignalTypes.System;
                        newBindInfo.SignalId = signalId;
                        newBindInfo.SignalSubId = "";
                        newBindInfo = signal.ToBindInfo(newBindInfo);

                        CBindModify bindModify = new CBindModify();
                        bindModify.IsInputSignal = true;
                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                        commandList.Add(bindModify);
                    }
                }

            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

            return commandList;
        }

        /// <summary>
        /// Builds servo signal binds for at most the first four servo units in row order: the k-th
        /// servo gets contacts 9 + 2k and 10 + 2k on station 1 for its two signals, keyed by its
        /// station number, when those signals are not yet bound and the contact is vacant. k counts
        /// every servo visited, bound or not, so servos at k 0, 1 and 2 get 9-10, 11-12 and 13-14.
        /// </summary>
        private List<CCommand> MakeServoSignalAutoBindCommands()
        {
            List<CCommand> commandList = null;

            try
            {
                commandList = new List<CCommand>();

                // サーボの信号登録
                if (this.ChartDef.GetUnitNum(UnitTypes.ServoUnit) > 0)
                {
                    uint svCount = 0;

                    foreach (CUnitDefBase unitDef in this.UnitDefList)
                    {
                        if (unitDef.UnitType == UnitTypes.ServoUnit)
                        {
                            CServoUnitDef servoUnitDef = unitDef as CServoUnitDef;
                            if (servoUnitDef != null)
                            {
                                if (svCount >= 4)
                                    break;

                                // PMOVn を探す
                                if (this.ChartDef.GetBindInfo(true, SignalTypes.System, "SIGSVI_PMOVn", servoUnitDef.StationNo.ToString()) == null)
                                {
                                    CChartDef.FVCS_TargetInfo targetInfo;
                                    List<ContactSignalInfo> foundSignals;

                                    targetInfo = new CChartDef.FVCS_TargetInfo();
                                    targetInfo.IsInput = true;
                                    targetInfo.DeviceId = null;
                                    targetInfo.StationNo = 1;
                                    targetInfo.StartSignalNo = 9u + (svCount * 2u);
                                    targetInfo.SignalCount = 1;
                                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                                    if (foundSignals.Count >= 1)
                                    {
                                        CBindInfo newBindInfo = new CBindInfo();
                                        newBindInfo.SignalType = SignalTypes.System;
                                        newBindInfo.SignalId = "SIGSVI_PMOVn";
                                        newBindInfo.SignalSubId = servoUnitDef.StationNo.ToString();
                                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                                        CBindModify bindModify = new CBindModify();
                                        bindModify.IsInputSignal = true;
                                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                                        commandList.Add(bindModify);
                                        foundSignals.RemoveAt(0);
                                    }
                                }

                                // NMOVn を探す
                                if (this.ChartDef.GetBindInfo(true, SignalTypes.System, "SIGSVI_NMOVn", servoUnitDef.StationNo.ToString()) == null)
                                {
                                    CChartDef.FVCS_TargetInfo targetInfo;
                                    List<ContactSignalInfo> foundSignals;

                                    targetInfo = new CChartDef.FVCS_TargetInfo();
                                    targetInfo.IsInput = true;
                                    targetInfo.DeviceId = null;
                                    targetInfo.StationNo = 1;
                                    targetInfo.StartSignalNo = 10u + (svCount * 2u);
                                    targetInfo.SignalCount = 1;
                                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                                    if (foundSignals.Count >= 1)
                                    {
                                        CBindInfo newBindInfo = new CBindInfo();
                                        newBindInfo.SignalType = SignalTypes.System;
                                        newBindInfo.SignalId = "SIGSVI_NMOVn";
                                        newBindInfo.SignalSubId = servoUnitDef.StationNo.ToString();
                                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                                        CBindModify bindModify = new CBindModify();
                                        bindModify.IsInputSignal = true;
                                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                                        commandList.Add(bindModify);
                                        foundSignals.RemoveAt(0);
                                    }
                                }

                                svCount++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               CMAException.ThrowException(ex);
            }

            return commandList;
        }

        /// <summary>
        /// Creates a servo unit from defaults edited in the property dialog. propDef and
        /// servoUnitDef refer to the same object and the group is built from servoUnitDef, so the
        /// dialog results must be written into that object. The start speed is set to the order
        /// speed before the unit is added.
        /// </summary>
        public void AddServoUnit()
        {
            try
            {
                CServoUnitDef servoUnitDef = GetDefaultServoUnitDef();
                PropertySetting.ServoUnitDefDlg dlg = new PropertySetting.ServoUnitDefDlg();

                object propDef = servoUnitDef;

                dlg.SetPropertyData(propDef);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                dlg.GetPropertyData(ref propDef);
                servoUnitDef.StartSpeed = servoUnitDef.OrderSpeed;
                CCommandGroup commandGroup = this.MakeAddServoCommandGroup(servoUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Adds a copy of a servo unit with a new unit number, a copy name and a new station
        /// number, plus the signal binds MakeAddServoCommandGroup gives a new servo.
        /// </summary>
        public void CopyServoUnit(CServoUnitDef in_ServoUnitDef)
        {
            try
            {
                CServoUnitDef resultDef = in_ServoUnitDef.Clone(true) as CServoUnitDef;
                if (resultDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // 通常複製とは異なり、IDは再割り振りし、ポジションは新規で探す
                resultDef.UnitNo = this.GetNewUnitNo(resultDef.UnitType);
                resultDef.UnitName = this.GetCopyUnitName(resultDef.UnitName);
                resultDef.StationNo = this.GetNewStationNo();

                CCommandGroup commandGroup = this.MakeAddServoCommandGroup(resultDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds the undo group for a servo edit, moving signal binds when the station number
        /// changes. The group holds the bind removals first, then the unit change, then the
        /// re-added binds, so the re-adds apply after the unit carries its new station. bDeleteOnly
        /// is set when ServoIO use is switched off and suppresses re-adding.
        /// </summary>
        private CCommandGroup MakeEditServoCommandGroup(CServoUnitDef in_BefServoUnitDef, CServoUnitDef in_AftServoUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify);

                // 変更したステーションNoにシグナル登録がされていない場合
                List<CBindModify> unMatchedBinds = new List<CBindModify>();

                bool bDeleteOnly = false;
                if (   in_BefServoUnitDef.IsUseServoIO == true
                    && in_AftServoUnitDef.IsUseServoIO == false)
                {
                    bDeleteOnly = true;
                }

                if (in_BefServoUnitDef.StationNo != in_AftServoUnitDef.StationNo)
                {
                    // ServoIO を探す
                    DataTable dtServoIOSignal = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoSignal, null);
                    if (dtServoIOSignal == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }
                    // For each servo signal in the master table, the system bind keyed by the old
                    // station is removed and a re-add keyed by the new station prepared. If the
                    // bind points to a ServoIO module at the old station, its station follows the
                    // unit, or the re-add is dropped when ServoIO use is switched off.
                    foreach (DataRow dr in dtServoIOSignal.Rows)
                    {
                        CBindInfo generatedBind = this.ChartDef.GetBindInfo((bool)dr["IsInputSignal"], SignalTypes.System, (string)dr["ID"], in_BefServoUnitDef.StationNo.ToString());
                        if (generatedBind != null)
                        {
                            // 消す
                            CBindModify removeBindModify = new CBindModify();
                            removeBindModify.IsInputSignal = (bool)dr["IsInputSignal"];
                            removeBindModify.BefBindInfo = generatedBind.Clone(false);
                            removeBindModify.AftBindInfo = generatedBind.Clone(true);
                            ret.CommandList.Add(removeBindModify);

                            // つける準備
                            // 他のモジュールを指している場合はステーションNoをとっておく
                            int nAftStationNo = generatedBind.StationNo;
                            if (   CFunctionManager.GetInstance().IsServoIO(generatedBind.ModuleId) == true
                                && generatedBind.StationNo == in_BefServoUnitDef.StationNo
                                )
                            {
                                if (!bDeleteOnly)
                                {
                                    nAftStationNo = in_AftServoUnitDef.StationNo;
                                }
                                else
                                {
                                    continue;
                                }
                            }

                            CBindModify applyBindModify = new CBindModify();
                            applyBindModify.IsInputSignal = (bool)dr["IsInputSignal"];
                            applyBindModify.BefBindInfo = generatedBind.Clone(true);
                            // Both the before and after copies get the new sub id, so the pair
                            // describes the bind under its new key.
                            applyBindModify.BefBindInfo.SignalSubId = in_AftServoUnitDef.StationNo.ToString();
                            applyBindModify.AftBindInfo = generatedBind.Clone(false);
                            applyBindModify.AftBindInfo.SignalSubId = in_AftServoUnitDef.StationNo.ToString();
                            applyBindModify.AftBindInfo.StationNo = nAftStationNo;
                            unMatchedBinds.Add(applyBindModify);
                        }
                    }

                    // IOModuleにも当然繋がっているための処理を追加
                    DataTable dtIOModule = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.IOModule, null);
                    if (dtIOModule == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }
                    // Binds of other signals on ServoIO modules at the old station, inputs on the
                    // first pass and outputs on the second, are removed and re-added at the new
                    // station; the unit's own system binds are skipped because the loop above
                    // already handled them.
                    DataRow[] drServoIOModule = dtIOModule.Select("IsServoIO='true'");
                    foreach (DataRow dr in drServoIOModule)
                    {
                        {
                            for (int nLoop = 0; nLoop <= 1; nLoop++)
                            {
                                List<CBindInfo> generatedBindItems = this.ChartDef.GetBindInfoByModule(nLoop == 0, (string)dr["ID"], in_BefServoUnitDef.StationNo, null);
                                if ((generatedBindItems != null) && (generatedBindItems.Count > 0))
                                {
                                    foreach (CBindInfo generatedBindItem in generatedBindItems)
                                    {
                                        // System はとっておく
                                        if (generatedBindItem.SignalType == SignalTypes.System && generatedBindItem.SignalSubId == in_BefServoUnitDef.StationNo.ToString())
                                        {
                                            continue;
                                        }

                                        // 消す
                                        CBindModify removeBindModify = new CBindModify();
                                        removeBindModify.IsInputSignal = (nLoop == 0);
                                        removeBindModify.BefBindInfo = generatedBindItem.Clone(false);
                                        removeBindModify.AftBindInfo = generatedBindItem.Clone(true);
                                        ret.CommandList.Add(removeBindModify);

                                        // つける準備
                                        if (bDeleteOnly)
                                        {   // ServoIO を使わなくなった場合はつけない
                                            continue;
                                        }
                                        
                                        CBindModify applyBindModify = new CBindModify();
                                        applyBindModify.IsInputSignal = (nLoop == 0);
                                        applyBindModify.BefBindInfo = generatedBindItem.Clone(true);
                                        applyBindModify.AftBindInfo = generatedBindItem.Clone(false);
                                        applyBindModify.AftBindInfo.StationNo = in_AftServoUnitDef.StationNo;
                                        unMatchedBinds.Add(applyBindModify);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (bDeleteOnly)
                {
                    // IOModuleにも当然繋がっているための処理を追加
                    DataTable dtIOModule = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.IOModule, null);
                    if (dtIOModule == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }
                    // Station unchanged but ServoIO use switched off: every bind on ServoIO
                    // modules at the station is removed, the unit's own system binds included, and
                    // nothing is re-added.
                    DataRow[] drServoIOModule = dtIOModule.Select("IsServoIO='true'");
                    foreach (DataRow dr in drServoIOModule)
                    {
                        for (int nLoop = 0; nLoop <= 1; nLoop++)
                        {
                            List<CBindInfo> generatedBindItems = this.ChartDef.GetBindInfoByModule(nLoop == 0, (string)dr["ID"], in_BefServoUnitDef.StationNo, null);
                            if ((generatedBindItems != null) && (generatedBindItems.Count > 0))
                            {
                                foreach (CBindInfo generatedBindItem in generatedBindItems)
                                {
                                    // 消す
                                    CBindModify removeBindModify = new CBindModify();
                                    removeBindModify.IsInputSignal = (nLoop == 0);
                                    removeBindModify.BefBindInfo = generatedBindItem.Clone(false);
                                    removeBindModify.AftBindInfo = generatedBindItem.Clone(true);
                                    ret.CommandList.Add(removeBindModify);
                                }
                            }
                        }
                    }
                }

                CUnitModify unitModify = new CUnitModify();
                unitModify.UnitType = UnitTypes.ServoUnit;
                unitModify.UnitNo = in_BefServoUnitDef.UnitNo;
                unitModify.BefUnitDef = in_BefServoUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                unitModify.AftUnitDef = in_AftServoUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                ret.CommandList.Add(unitModify);

                // もし存在したならば、Station最新のものに合わせてバインドさせる
                ret.CommandList.AddRange(unMatchedBinds);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Edits a servo unit through the property dialog. The dialog shows the live definition,
        /// but its results are written into a clone, and the before state is a second clone of the
        /// original. DefaultCommandData is cleared on the live definition before both clones are
        /// made, so neither copy carries a default command and the clear is not part of the
        /// undoable change.
        /// </summary>
        public void EditServoUnit(CServoUnitDef in_ServoUnitDef)
        {
            try
            {
                PropertySetting.ServoUnitDefDlg dlg = new PropertySetting.ServoUnitDefDlg();
                CServoUnitDef aftServoUnitDef;
                object propDef = in_ServoUnitDef;

                dlg.SetPropertyData(propDef);
                dlg.IsUseServoIO = this.ChartDef.IsUsedServoIO(in_ServoUnitDef.StationNo);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                // デフォルト値の削除
                in_ServoUnitDef.DefaultCommandData = null;

                aftServoUnitDef = in_ServoUnitDef.Clone(false) as CServoUnitDef;
                propDef = aftServoUnitDef;
                dlg.GetPropertyData(ref propDef);

                CCommandGroup commandGroup = this.MakeEditServoCommandGroup(in_ServoUnitDef.Clone(false) as CServoUnitDef, aftServoUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds the undo group for removing a servo: removals of its system binds keyed by
        /// station, removals of the other binds on ServoIO modules at that station, and the unit
        /// delete last with its current row number.
        /// </summary>
        private CCommandGroup MakeRemoveServoCommandGroup(CServoUnitDef in_ServoUnitDef)
        {
            DataTable dtIO;
            DataRow[] drIO;
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Delete);

                dtIO = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoSignal, null);
                if (dtIO == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                foreach (DataRow dr in dtIO.Rows)
                {
                    // 消すためだけのコマンドを作る
                    CBindInfo generatedBind = this.ChartDef.GetBindInfo((bool)dr["IsInputSignal"], SignalTypes.System, (string)dr["ID"], in_ServoUnitDef.StationNo.ToString());
                    if (generatedBind != null)
                    {
                        CBindModify bindModify = new CBindModify();
                        bindModify.IsInputSignal = (bool)dr["IsInputSignal"];
                        bindModify.BefBindInfo = generatedBind.Clone(false);
                        bindModify.AftBindInfo = generatedBind.Clone(true);
                        ret.CommandList.Add(bindModify);
                    }
                }
                dtIO = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.IOModule, null);
                if (dtIO == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // ServoIOを消す
                drIO = dtIO.Select("IsServoIO='true'");
                foreach (DataRow dr in drIO)
                {
                    for (int nLoop = 0; nLoop <= 1; nLoop++)
                    {
                        List<CBindInfo> generatedBindItems = this.ChartDef.GetBindInfoByModule(nLoop == 0, (string)dr["ID"], in_ServoUnitDef.StationNo, null);
                        if ((generatedBindItems != null) && (generatedBindItems.Count > 0))
                        {
                            foreach (CBindInfo generatedBindItem in generatedBindItems)
                            {
                                // System はとっておく
                                if (generatedBindItem.SignalType == SignalTypes.System && generatedBindItem.SignalSubId == in_ServoUnitDef.StationNo.ToString())
                                {
                                    continue;
                                }

                                CBindModify bindModify = new CBindModify();
                                bindModify.IsInputSignal = (nLoop == 0);
                                bindModify.BefBindInfo = generatedBindItem.Clone(false);
                                bindModify.AftBindInfo = generatedBindItem.Clone(true);
                                ret.CommandList.Add(bindModify);
                            }
                        }
                    }
                }

                CUnitAddDelete unitDelCommand = new CUnitAddDelete(EditTypes.Delete);
                unitDelCommand.UnitType = in_ServoUnitDef.UnitType;
                unitDelCommand.UnitRowNo = this.GetUnitRowNo(in_ServoUnitDef);
                unitDelCommand.UnitNo = in_ServoUnitDef.UnitNo;
                unitDelCommand.UnitDef = in_ServoUnitDef.Clone(false);
                ret.CommandList.Add(unitDelCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        public void RemoveServoUnit(CServoUnitDef in_ServoUnitDef)
        {
            try
            {
                CCommandGroup commandGroup = this.MakeRemoveServoCommandGroup(in_ServoUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        }

        /// <summary>
        /// Default input unit with no direct IO link (-1) and a number and name from the chart.
        /// </summary>
        public CInputUnitDef GetDefaultInputUnitDef()
        {
            CInputUnitDef inputUnitDef = null;

            try
            {
                inputUnitDef = new CInputUnitDef();
                inputUnitDef.SetDefaultData();
                inputUnitDef.DirectIOLinkUnitNo = -1;
                inputUnitDef.UnitNo = this.GetNewUnitNo(UnitTypes.InputUnit);
                inputUnitDef.UnitName = this.GetDefaultUnitName(UnitTypes.InputUnit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return inputUnitDef;
        }

        /// <summary>
        /// Builds the undo group that adds an input unit after the last row, binding a chart signal
        /// named after the unit to one vacant input contact searched from 17 on station 1. The unit
        /// counts are read before the group runs, so when this is the first input or output unit
        /// the main signals, and with servos present the servo signals, are bound as well.
        /// </summary>
        private CCommandGroup MakeAddInputCommandGroup(CInputUnitDef in_InputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);

                // コマンド要素を作成
                CUnitAddDelete unitAddCommand = new CUnitAddDelete(EditTypes.Add);
                unitAddCommand.UnitType = UnitTypes.InputUnit;
                unitAddCommand.UnitRowNo = this.GetNewUnitRowNo();
                unitAddCommand.UnitNo = in_InputUnitDef.UnitNo;
                unitAddCommand.UnitDef = in_InputUnitDef.Clone(false);

                ret.CommandList.Add(unitAddCommand);

                // シグナルを登録
                {
                    CBindInfo newBindInfo;
                    CBindModify bindModify;

                    CChartDef.FVCS_TargetInfo targetInfo;
                    List<ContactSignalInfo> foundSignals;

                    // ChartからのSIGO領域からドライブを順に取得
                    // 01, 00 なら 00 からスタート
                    targetInfo = new CChartDef.FVCS_TargetInfo();
                    targetInfo.IsInput = true;
                    targetInfo.DeviceId = null;
                    targetInfo.StationNo = 1;
                    targetInfo.StartSignalNo = 17;
                    targetInfo.SignalCount = 0;
                    // 装置No.指定はメインユニットのみで行うようにしているので、ステーションNo.またぎのユニットをサーチしてバインドしない
                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                    if (foundSignals.Count >= 1)
                    {
                        newBindInfo = new CBindInfo();
                        newBindInfo.SignalType = SignalTypes.Chart;
                        newBindInfo.SignalId = in_InputUnitDef.UnitName;
                        newBindInfo.SignalSubId = "";
                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                        bindModify = new CBindModify();
                        bindModify.IsInputSignal = true;
                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                        ret.CommandList.Add(bindModify);
                    }

                    // メイン信号を登録
                    // ユニットが存在しない場合のみメイン信号の割付（存在する場合は元の画面の接続を引き継ぐ）
                    if ((ChartDef.GetUnitNum(UnitTypes.InputUnit) <= 0) && (ChartDef.GetUnitNum(UnitTypes.OutputUnit) <= 0))
                    {
                        List<CCommand> newCommandList;
                        newCommandList = this.MakeMainSignalAutoBindCommands();
                        if ((newCommandList != null) && (newCommandList.Count > 0))
                        {
                            ret.CommandList.AddRange(newCommandList);
                        }

                        if (ChartDef.GetUnitNum(UnitTypes.ServoUnit) >= 1)
                        {
                            newCommandList = this.MakeServoSignalAutoBindCommands();
                            if ((newCommandList != null) && (newCommandList.Count > 0))
                            {
                                ret.CommandList.AddRange(newCommandList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Same flow as AddServoUnit for an input unit, without a station number or start speed.
        /// </summary>
        public void AddInputUnit()
        {
            try
            {
                CInputUnitDef inputUnitDef = GetDefaultInputUnitDef();
                PropertySetting.InputUnitDefDlg dlg = new PropertySetting.InputUnitDefDlg();

                object propDef = inputUnitDef;
                dlg.SetPropertyData(propDef);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                dlg.GetPropertyData(ref propDef);
                CCommandGroup commandGroup = this.MakeAddInputCommandGroup(inputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Adds a copy with a new number and copy name; the direct IO link is reset to -1 so the
        /// copy starts unlinked, and no station number is reassigned.
        /// </summary>
        public void CopyInputUnit(CInputUnitDef in_InputUnitDef)
        {
            try
            {
                CInputUnitDef resultDef = in_InputUnitDef.Clone(true) as CInputUnitDef;
                if (resultDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // 通常複製とは異なり、IDは再割り振りし、ポジションは新規で探す
                resultDef.UnitNo = this.GetNewUnitNo(resultDef.UnitType);
                resultDef.UnitName = this.GetCopyUnitName(resultDef.UnitName);
                resultDef.DirectIOLinkUnitNo = -1;

                CCommandGroup commandGroup = this.MakeAddInputCommandGroup(resultDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds the undo group for an input unit edit. A rename moves its chart signal bind: the
        /// bind under the old name is removed before the unit change and added under the new name
        /// after it. The removal clones are taken before SignalId is overwritten, so they keep the
        /// old name.
        /// </summary>
        private CCommandGroup MakeEditInputCommandGroup(CInputUnitDef in_BefInputUnitDef, CInputUnitDef in_AftInputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                CUnitModify unitModify;

                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify);

                CBindInfo generatedBind = null;

                if (in_BefInputUnitDef.UnitName != in_AftInputUnitDef.UnitName)
                {
                    generatedBind = this.ChartDef.GetBindInfo(true, SignalTypes.Chart, in_BefInputUnitDef.UnitName, "");
                    if (generatedBind != null)
                    {
                        CBindModify bindModify = new CBindModify();
                        bindModify.IsInputSignal = true;
                        bindModify.BefBindInfo = generatedBind.Clone(false);
                        bindModify.AftBindInfo = generatedBind.Clone(true);
                        ret.CommandList.Add(bindModify);
                    }
                }

                unitModify = new CUnitModify();
                unitModify.UnitType = UnitTypes.InputUnit;
                unitModify.UnitNo = in_BefInputUnitDef.UnitNo;
                unitModify.BefUnitDef = in_BefInputUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                unitModify.AftUnitDef = in_AftInputUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                ret.CommandList.Add(unitModify);

                if (generatedBind != null)
                {
                    generatedBind.SignalId = in_AftInputUnitDef.UnitName;

                    CBindModify bindModify = new CBindModify();
                    bindModify.IsInputSignal = true;
                    bindModify.BefBindInfo = generatedBind.Clone(true);
                    bindModify.AftBindInfo = generatedBind.Clone(false);
                    ret.CommandList.Add(bindModify);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Input counterpart of EditServoUnit: the dialog result goes into a clone, and a second
        /// clone of the original becomes the before state.
        /// </summary>
        public void EditInputUnit(CInputUnitDef in_InputUnitDef)
        {
            try
            {
                PropertySetting.InputUnitDefDlg dlg = new PropertySetting.InputUnitDefDlg();
                CInputUnitDef aftInputUnitDef;
                object propDef = in_InputUnitDef;

                dlg.SetPropertyData(propDef);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                aftInputUnitDef = in_InputUnitDef.Clone(false) as CInputUnitDef;
                propDef = aftInputUnitDef;
                dlg.GetPropertyData(ref propDef);

                CCommandGroup commandGroup = this.MakeEditInputCommandGroup(in_InputUnitDef.Clone(false) as CInputUnitDef, aftInputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Removes the unit's chart signal bind, if any, before deleting the unit.
        /// </summary>
        private CCommandGroup MakeRemoveInputCommandGroup(CInputUnitDef in_InputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Delete);

                // 消すためだけのコマンドを作る
                CBindInfo generatedBind = this.ChartDef.GetBindInfo(true, SignalTypes.Chart, in_InputUnitDef.UnitName, "");
                if (generatedBind != null)
                {
                    CBindModify bindModify = new CBindModify();
                    bindModify.IsInputSignal = true;
                    bindModify.BefBindInfo = generatedBind.Clone(false);
                    bindModify.AftBindInfo = generatedBind.Clone(true);
                    ret.CommandList.Add(bindModify);
                }

                CUnitAddDelete unitDelCommand = new CUnitAddDelete(EditTypes.Delete);
                unitDelCommand.UnitType = in_InputUnitDef.UnitType;
                unitDelCommand.UnitRowNo = this.GetUnitRowNo(in_InputUnitDef);
                unitDelCommand.UnitNo = in_InputUnitDef.UnitNo;
                unitDelCommand.UnitDef = in_InputUnitDef.Clone(false);
                ret.CommandList.Add(unitDelCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        public void RemoveInputUnit(CInputUnitDef in_InputUnitDef)
        {
            try
            {

                CCommandGroup commandGroup = this.MakeRemoveInputCommandGroup(in_InputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Default output unit with a number and name from the chart.
        /// </summary>
        public COutputUnitDef GetDefaultOutputUnitDef()
        {
            COutputUnitDef outputUnitDef = null;

            try
            {
                outputUnitDef = new COutputUnitDef();
                outputUnitDef.SetDefaultData();
                outputUnitDef.UnitNo = this.GetNewUnitNo(UnitTypes.OutputUnit);
                outputUnitDef.UnitName = this.GetDefaultUnitName(UnitTypes.OutputUnit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return outputUnitDef;
        }

        /// <summary>
        /// Output counterpart of MakeAddInputCommandGroup: the unit's chart signal is bound to one
        /// vacant output contact searched from 1 on station 1, and the first input or output unit
        /// also brings the main and servo binds.
        /// </summary>
        private CCommandGroup MakeAddOutputCommandGroup(COutputUnitDef in_OutputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);

                // コマンド要素を作成
                CUnitAddDelete unitAddCommand = new CUnitAddDelete(EditTypes.Add);
                unitAddCommand.UnitType = UnitTypes.OutputUnit;
                unitAddCommand.UnitRowNo = this.GetNewUnitRowNo();
                unitAddCommand.UnitNo = in_OutputUnitDef.UnitNo;
                unitAddCommand.UnitDef = in_OutputUnitDef.Clone(false);

                ret.CommandList.Add(unitAddCommand);


                // シグナルを登録
                {
                    CBindInfo newBindInfo;
                    CBindModify bindModify;

                    CChartDef.FVCS_TargetInfo targetInfo;
                    List<ContactSignalInfo> foundSignals;


                    // ChartからのSIGI領域からドライブを順に取得
                    // 01, 00 なら 00 からスタート
                    targetInfo = new CChartDef.FVCS_TargetInfo();
                    targetInfo.IsInput = false;
                    targetInfo.DeviceId = null;
                    targetInfo.StationNo = 1;
                    targetInfo.StartSignalNo = 1;
                    targetInfo.SignalCount = 0;
                    // 装置No.指定はメインユニットのみで行うようにしているので、ステーションNo.またぎのユニットをサーチしてバインドしない
                    foundSignals = this.ChartDef.FindVacantContactSignal(targetInfo, 1);
                    if (foundSignals.Count >= 1)
                    {
                        newBindInfo = new CBindInfo();
                        newBindInfo.SignalType = SignalTypes.Chart;
                        newBindInfo.SignalId = in_OutputUnitDef.UnitName;
                        newBindInfo.SignalSubId = "";
                        newBindInfo = foundSignals[0].ToBindInfo(newBindInfo);

                        bindModify = new CBindModify();
                        bindModify.IsInputSignal = false;
                        bindModify.BefBindInfo = newBindInfo.Clone(true);
                        bindModify.AftBindInfo = newBindInfo.Clone(false);
                        ret.CommandList.Add(bindModify);
                    }

                    // メイン信号を登録
                    // ユニットが存在しない場合のみメイン信号の割付（存在する場合は元の画面の接続を引き継ぐ）
                    if ((ChartDef.GetUnitNum(UnitTypes.InputUnit) <= 0) && (ChartDef.GetUnitNum(UnitTypes.OutputUnit) <= 0))
                    {
                        List<CCommand> newCommandList;
                        newCommandList = this.MakeMainSignalAutoBindCommands();
                        if ((newCommandList != null) && (newCommandList.Count > 0))
                        {
                            ret.CommandList.AddRange(newCommandList);
                        }

                        if (ChartDef.GetUnitNum(UnitTypes.ServoUnit) >= 1)
                        {
                            newCommandList = this.MakeServoSignalAutoBindCommands();
                            if ((newCommandList != null) && (newCommandList.Count > 0))
                            {
                                ret.CommandList.AddRange(newCommandList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        public void AddOutputUnit()
        {
            try
            {
                COutputUnitDef outputUnitDef = GetDefaultOutputUnitDef();
                PropertySetting.OutputUnitDefDlg dlg = new PropertySetting.OutputUnitDefDlg();

                object propDef = outputUnitDef;
                dlg.SetPropertyData(propDef);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                dlg.GetPropertyData(ref propDef);
                CCommandGroup commandGroup = this.MakeAddOutputCommandGroup(outputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Adds a copy of an output unit with a new number and copy name.
        /// </summary>
        public void CopyOutputUnit(COutputUnitDef in_OutputUnitDef)
        {
            try
            {
                COutputUnitDef resultDef = in_OutputUnitDef.Clone(true) as COutputUnitDef;
                if (resultDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // 通常複製とは異なり、IDは再割り振りし、ポジションは新規で探す
                resultDef.UnitNo = this.GetNewUnitNo(resultDef.UnitType);
                resultDef.UnitName = this.GetCopyUnitName(resultDef.UnitName);

                CCommandGroup commandGroup = this.MakeAddOutputCommandGroup(resultDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds the undo group for an output edit: a rename moves its chart signal bind as for
        /// inputs, and switching off the direct IO link adds a change to the input unit linked to
        /// it, resetting that unit's link number to -1 before the output itself changes.
        /// </summary>
        private CCommandGroup MakeEditOutputCommandGroup(COutputUnitDef in_BefOutputUnitDef, COutputUnitDef in_AftOutputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                CUnitModify unitModify;

                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify);

                CBindInfo generatedBind = null;
                if (in_BefOutputUnitDef.UnitName != in_AftOutputUnitDef.UnitName)
                {
                    generatedBind = this.ChartDef.GetBindInfo(false, SignalTypes.Chart, in_BefOutputUnitDef.UnitName, "");
                    if (generatedBind != null)
                    {
                        CBindModify bindModify = new CBindModify();
                        bindModify.IsInputSignal = false;
                        bindModify.BefBindInfo = generatedBind.Clone(false);
                        bindModify.AftBindInfo = generatedBind.Clone(true);
                        ret.CommandList.Add(bindModify);
                    }
                }

                // DirectIOLink を不可にした場合、リンク元の InputUnit のリンク情報を解除する
                if (in_BefOutputUnitDef.IsUseDirectIOLink == true
                    && in_AftOutputUnitDef.IsUseDirectIOLink == false)
                {
                    int linkSrcUnitNo = this.ChartDef.GetDirectIOLinkSrcUnitNo(in_BefOutputUnitDef.UnitNo);
                    if (linkSrcUnitNo >= 0)
                    {
                        CInputUnitDef srcInputUnitDef;
                        srcInputUnitDef = this.ChartDef.GetUnitDef(UnitTypes.InputUnit, linkSrcUnitNo) as CInputUnitDef;
                        if (srcInputUnitDef == null)
                        {
                            CMAException.ThrowMAException(MAWErrorCode.NG);
                        }

                        // The before copy is cloned before the link number is cleared, so undo
                        // restores the link.
                        srcInputUnitDef = srcInputUnitDef.Clone(false) as CInputUnitDef;

                        // 変更コマンドを追加
                        CUnitModify srcUnitModify = new CUnitModify();
                        srcUnitModify.UnitType = UnitTypes.InputUnit;
                        srcUnitModify.UnitNo = linkSrcUnitNo;
                        srcUnitModify.BefUnitDef = srcInputUnitDef.Clone(false);
                        srcInputUnitDef.DirectIOLinkUnitNo = -1;
                        srcUnitModify.AftUnitDef = srcInputUnitDef;
                        ret.CommandList.Add(srcUnitModify);
                    }
                }

                unitModify = new CUnitModify();
                unitModify.UnitType = UnitTypes.OutputUnit;
                unitModify.UnitNo = in_BefOutputUnitDef.UnitNo;
                unitModify.BefUnitDef = in_BefOutputUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                unitModify.AftUnitDef = in_AftOutputUnitDef.Clone(false); // 固定ID部分の異なる情報はError
                ret.CommandList.Add(unitModify);

                if (generatedBind != null)
                {
                    generatedBind.SignalId = in_AftOutputUnitDef.UnitName;

                    CBindModify bindModify = new CBindModify();
                    bindModify.IsInputSignal = false;
                    bindModify.BefBindInfo = generatedBind.Clone(true);
                    bindModify.AftBindInfo = generatedBind.Clone(false);
                    ret.CommandList.Add(bindModify);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        public void EditOutputUnit(COutputUnitDef in_OutputUnitDef)
        {
            try
            {
                PropertySetting.OutputUnitDefDlg dlg = new PropertySetting.OutputUnitDefDlg();
                COutputUnitDef aftOutputUnitDef;
                object propDef = in_OutputUnitDef;

                dlg.SetPropertyData(propDef);

                dlg.Owner = Application.Current.MainWindow;
                bool? ret = dlg.ShowDialog();

                // キャンセルの場合
                if ((ret == false) || (ret == null))
                {
                    return;
                }

                aftOutputUnitDef = in_OutputUnitDef.Clone(false) as COutputUnitDef;
                propDef = aftOutputUnitDef;
                dlg.GetPropertyData(ref propDef);

                CCommandGroup commandGroup = this.MakeEditOutputCommandGroup(in_OutputUnitDef.Clone(false) as COutputUnitDef, aftOutputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Removes the unit's chart signal bind, unlinks an input unit whose direct IO link points
        /// at this output, then deletes the unit.
        /// </summary>
        private CCommandGroup MakeRemoveOutputCommandGroup(COutputUnitDef in_OutputUnitDef)
        {
            CCommandGroup ret = null;

            try
            {
                ret = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Delete);

                // 消すためだけのコマンドを作る
                CBindInfo generatedBind = this.ChartDef.GetBindInfo(false, SignalTypes.Chart, in_OutputUnitDef.UnitName, "");
                if (generatedBind != null)
                {
                    CBindModify bindModify = new CBindModify();
                    bindModify.IsInputSignal = false;
                    bindModify.BefBindInfo = generatedBind.Clone(false);
                    bindModify.AftBindInfo = generatedBind.Clone(true);
                    ret.CommandList.Add(bindModify);
                }

                // OutputUnit が DirectIOLink のリンク先になっている場合、リンク元の InputUnit のリンク情報を解除する
                {
                    int linkSrcUnitNo = this.ChartDef.GetDirectIOLinkSrcUnitNo(in_OutputUnitDef.UnitNo);
                    if (linkSrcUnitNo >= 0)
                    {
                        CInputUnitDef srcInputUnitDef;
                        srcInputUnitDef = this.ChartDef.GetUnitDef(UnitTypes.InputUnit, linkSrcUnitNo) as CInputUnitDef;
                        if (srcInputUnitDef == null)
                        {
                            CMAException.ThrowMAException(MAWErrorCode.NG);
                        }

                        srcInputUnitDef = srcInputUnitDef.Clone(false) as CInputUnitDef;

                        // 変更コマンドを追加
                        CUnitModify srcUnitModify = new CUnitModify();
                        srcUnitModify.UnitType = UnitTypes.InputUnit;
                        srcUnitModify.UnitNo = linkSrcUnitNo;
                        srcUnitModify.BefUnitDef = srcInputUnitDef.Clone(false);
                        srcInputUnitDef.DirectIOLinkUnitNo = -1;
                        srcUnitModify.AftUnitDef = srcInputUnitDef;
                        ret.CommandList.Add(srcUnitModify);
                    }
                }

                CUnitAddDelete unitDelCommand = new CUnitAddDelete(EditTypes.Delete);
                unitDelCommand.UnitType = in_OutputUnitDef.UnitType;
                unitDelCommand.UnitRowNo = this.GetUnitRowNo(in_OutputUnitDef);
                unitDelCommand.UnitNo = in_OutputUnitDef.UnitNo;
                unitDelCommand.UnitDef = in_OutputUnitDef.Clone(false);
                ret.CommandList.Add(unitDelCommand);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        public void RemoveOutputUnit(COutputUnitDef in_OutputUnitDef)
        {
            try
            {

                CCommandGroup commandGroup = this.MakeRemoveOutputCommandGroup(in_OutputUnitDef);

                // UndoRedo用処理を実行
                CUndoRedoManager.GetInstance().Regist(commandGroup);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Mouse wheel on the list: with Shift alone it scrolls time by the large step, wheel down
        /// to the right; with Control alone it zooms by 0.05 in ViewScale within the configured
        /// range, so wheel down from 1.00 gives 1.05. In fit mode, or with other modifier
        /// combinations, the event is left unhandled.
        /// </summary>
        private void UnitList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (this.ChartDef.IsFit)
                {
                    return;
                }

                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;

                    if (e.Delta < 0)
                    {
                        this.ScrollTime_Right(ScrollMovements.Large);
                    }
                    else if (e.Delta > 0)
                    {
                        this.ScrollTime_Left(ScrollMovements.Large);
                    }

                    return;
                }

                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    e.Handled = true;

                    if (e.Delta == 0)
                    {
                        return;
                    }

                    decimal targetValue = this.ViewScale;

                    if (e.Delta < 0)
                    {
                        if (targetValue == CCommonDef.Chart_ViewScale_Max)
                        {
                            return;
                        }

                        targetValue += 0.05m;
                        if (targetValue > CCommonDef.Chart_ViewScale_Max)
                        {
                            targetValue = CCommonDef.Chart_ViewScale_Max;
                        }
                    }
                    else
                    {
                        if (targetValue == CCommonDef.Chart_ViewScale_Min)
                        {
                            return;
                        }

                        targetValue -= 0.05m;
                        if (targetValue < CCommonDef.Chart_ViewScale_Min)
                        {
                            targetValue = CCommonDef.Chart_ViewScale_Min;
                        }
                    }

                    this.ChartDef.SetScales(this.TimeScale, targetValue);

                    return;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Header drag-zoom state: ButtonDownPos holds the press point until the mouse has moved 3
        /// px, then DragStartPos takes over; DragStartViewScale and DragStartTime are the zoom and
        /// the time under DragStartPos when the drag began.
        /// </summary>
        private Point? ButtonDownPos = null;

        private Point? DragStartPos = null;

        private decimal DragStartViewScale = 0;

        private decimal DragStartTime = 0;

        /// <summary>
        /// Only records the press; zooming starts in MouseMove once the mouse has moved far enough.
        /// </summary>
        private void uiTimeHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ButtonDownPos = e.GetPosition(this.uiTimeHeader);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A drag on the time header zooms around the point where it started. The first move of 3
        /// px or more turns the press into a drag, captures the mouse and records the starting zoom
        /// and the time under the start point. Each move then sets the scale to the starting zoom
        /// plus the horizontal distance divided by 100, so 50 px to the right from 1.00 gives 1.50,
        /// kept within the allowed range.
        /// </summary>
        private void uiTimeHeader_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point nowReleasePos = e.GetPosition(this.uiTimeHeader);

                if (this.ButtonDownPos != null)
                {
                    double xLen = (nowReleasePos.X - this.ButtonDownPos.Value.X);
                    if (Math.Abs(xLen) < 3)
                    {
                        return;
                    }

                    this.DragStartPos = this.ButtonDownPos.Value;
                    this.ButtonDownPos = null;
                    // 相当微妙な方法。少し動いただけで有効になることで、開始位置をずらすことにした

                    if(xLen >0){
                        this.DragStartPos.Value.Offset(3,0);
                    }else{
                        this.DragStartPos.Value.Offset(-3,0);
                    }

                    this.DragStartViewScale = this.ViewScale;
                    ChartConfigInfo configInfo = new ChartConfigInfo();
                    configInfo.TimeScale = this.TimeScale;
                    configInfo.ViewScale = this.ViewScale;
                    configInfo.ViewStartTime = this.ViewStartTime;
                    this.DragStartTime = CCommon.XPositionToTimeOnChart(configInfo, this.DragStartPos.Value.X);

                    this.uiTimeHeader.CaptureMouse();
                }

                if (this.DragStartPos != null)
                {
                    double xLen = (nowReleasePos.X - this.DragStartPos.Value.X);

                    decimal resScale = this.DragStartViewScale + ((decimal)xLen / 100);

                    if (resScale > CCommonDef.Chart_ViewScale_Max)
                    {
                        resScale = CCommonDef.Chart_ViewScale_Max;
                    }
                    if (resScale < CCommonDef.Chart_ViewScale_Min)
                    {
                        resScale = CCommonDef.Chart_ViewScale_Min;
                    }

                    this.ChartDef.SetScales(this.TimeScale, resScale);

                    ChartConfigInfo configInfo = new ChartConfigInfo();
                    configInfo.TimeScale = this.TimeScale;
                    configInfo.ViewScale = this.ViewScale;
                    configInfo.ViewStartTime = this.ViewStartTime;
                    
                    // After zooming, xLen is how far the anchor time has drifted from the start X;
                    // that pixel distance is converted to a time length with start 0 and added to
                    // the view start, so the anchor time returns under the start point. If it
                    // drifted 40 px right and 40 px is 0.2 s, the scroll value grows by 0.2.
                    xLen = CCommon.TimeToXPositionOnChart(configInfo, this.DragStartTime) - this.DragStartPos.Value.X;

                    configInfo.ViewStartTime = 0;
                    this.uiTimeScrollBar.ForceSetValue(
                            (double)(this.ViewStartTime + CCommon.XPositionToTimeOnChart(configInfo,xLen))
                        );
                
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Ends a header press or drag; capture is released only when a drag had taken it, and all
        /// drag state is reset.
        /// </summary>
        private void uiTimeHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.DragStartPos != null)
                {
                    this.uiTimeHeader.ReleaseMouseCapture();
                }

                this.ButtonDownPos = null;
                this.DragStartPos = null;
                this.DragStartViewScale = 0;
                this.DragStartTime = 0;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the selected drive or link. Keys are ignored while any mouse
        /// button is down or while online. In link-creation mode any key commits the link as a
        /// click would. A drive selection on this page takes precedence over a link selection and
        /// is routed by unit type; selections on other pages are ignored.
        /// </summary>
        private void UnitList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (   (Mouse.LeftButton != MouseButtonState.Released)
                    || (Mouse.MiddleButton != MouseButtonState.Released)
                    || (Mouse.RightButton != MouseButtonState.Released))
                {
                    // ドラッグアンドドロップ中はキーボードを無効にする
                    return;
                }

                if (CFunctionManager.GetInstance().GetStatus(StatusValue.Online))
                {
                    // オンライン実行中はキーボードを無効にする
                    return;
                }

                if (this.IsCreateLinkMode)
                {
                    e.Handled = true;
                    this.EndCreateLink(false);
                    return;
                }

                if (this.SelectDriveInfo != null)
                {
                    if (this.SelectDriveInfo.Value.ChartPageNo != this.ChartPageNo)
                    {
                        return;
                    }

                    switch(this.SelectDriveInfo.Value.UnitType)
                    {
                    case UnitTypes.ServoUnit:
                        this.UnitList_PreviewKeyDown_Command(sender, e);
                        break;
                    case UnitTypes.InputUnit:
                    case UnitTypes.OutputUnit:
                        this.UnitList_PreviewKeyDown_Signal(sender, e);
                        break;
                    }
                    return;
                }

                if (this.SelectLinkInfo != null)
                {
                    if (this.SelectLinkInfo.Value.ChartPageNo != this.ChartPageNo)
                    {
                        return;
                    }

                    this.UnitList_PreviewKeyDown_Link(sender, e);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Servo command shortcuts: Delete removes, F2 edits, Ctrl+Q makes it the default, Ctrl+R
        /// starts a link and Ctrl+W reverses it. The modifier test is an exact match, so
        /// Ctrl+Shift+Q does nothing.
        /// </summary>
        private void UnitList_PreviewKeyDown_Command(object sender, KeyEventArgs e)
        {
            try
            {
                if (   (this.SelectDriveInfo == null)
                    || (this.SelectDriveInfo.Value.ChartPageNo != this.ChartPageNo)
                    )
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                SelectDriveInfo info = this.SelectDriveInfo.Value;

                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.None:
                        switch (e.Key)
                        {
                            case Key.Delete:
                                e.Handled = true;
                                this.RemoveDriveData(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                            case Key.F2:
                                e.Handled = true;
                                this.EditCommandData(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                        }
                        break;

                    case ModifierKeys.Control:
                        switch (e.Key)
                        {
                            case Key.Q:
                                e.Handled = true;
                                this.SetDefaultCommand(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                            case Key.R:
                                e.Handled = true;
                                this.StartCreateLink(new CLinkCommandData(info.UnitType, info.UnitNo, info.DriveStartTime), null);
                                break;
                            case Key.W:
                                e.Handled = true;
                                this.ReverseCommand(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Signal shortcuts: Delete removes, F2 edits the start time and Ctrl+R starts a link.
        /// </summary>
        private void UnitList_PreviewKeyDown_Signal(object sender, KeyEventArgs e)
        {
            try
            {
                if (   (this.SelectDriveInfo == null)
                    || (this.SelectDriveInfo.Value.ChartPageNo != this.ChartPageNo)
                    )
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                SelectDriveInfo info = this.SelectDriveInfo.Value;

                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.None:
                        switch (e.Key)
                        {
                            case Key.Delete:
                                e.Handled = true;
                                this.RemoveDriveData(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                            case Key.F2:
                                e.Handled = true;
                                this.EditDriveDataStartTime(info.UnitType, info.UnitNo, info.DriveStartTime);
                                break;
                        }
                        break;

                    case ModifierKeys.Control:
                        switch (e.Key)
	                    {
                            case Key.R:
                                e.Handled = true;
                                this.StartCreateLink(new CLinkCommandData(info.UnitType, info.UnitNo, info.DriveStartTime), null);
                                break;
                    }
                        break; 
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Link shortcuts: Delete removes the link and F2 starts re-attaching it.
        /// </summary>
        private void UnitList_PreviewKeyDown_Link(object sender, KeyEventArgs e)
        {
            try
            {
                if (   (this.SelectLinkInfo == null)
                    || (this.SelectLinkInfo.Value.ChartPageNo != this.ChartPageNo)
                    )
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                SelectLinkInfo info = this.SelectLinkInfo.Value;

                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.None:
                        switch (e.Key)
                        {
                            case Key.Delete:
                                e.Handled = true;
                                this.RemoveLinkData(info.SrcCommandData, info.DstCommandData);
                                break;
                            case Key.F2:
                                e.Handled = true;
                                this.StartCreateLink(info.SrcCommandData, info.DstCommandData);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Tells whether the drive at in_dcStartTime could move to in_dcMovedStartTime: a clone is
        /// moved with UpdateStartTime(..., false) and checked by the chart against the original
        /// start time, leaving the chart unchanged.
        /// </summary>
        public bool IsCanMoveDrive(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime, decimal in_dcMovedStartTime)
        {
            bool bRet = false;

            try
            {
                ChartPageInfo pageInfo;
                pageInfo.UnitType = in_UnitType;
                pageInfo.UnitNo = in_nUnitNo;
                pageInfo.ChartPageNo = this.ChartPageNo;

                CDriveDataBase newDrive = this.ChartDef.GetDriveData(pageInfo, in_dcStartTime).Clone();
                newDrive.UpdateStartTime(in_dcMovedStartTime, false); 
                bRet = this.ChartDef.IsCanUpdateDriveData(pageInfo, in_dcStartTime, newDrive);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bRet;
        }

        public enum ScrollMovements
        {
            Small = 0,
            Large = 1,
        }

        /// <summary>
        /// Scrolls time left by a small or large step; nothing happens when the scrollbar is
        /// disabled, as in fit mode or while running online, or when it is already at its minimum.
        /// The computed value is passed to ForceSetValue as it is.
        /// </summary>
        public void ScrollTime_Left(ScrollMovements in_ScrollMovement)
        {
            try
            {
                if (!this.uiTimeScrollBar.IsEnabled)
                {
                    return;
                }

                double targetValue = this.uiTimeScrollBar.Value;

                if (targetValue == this.uiTimeScrollBar.Minimum)
                {
                    return;
                }

                switch (in_ScrollMovement)
                {
                    case ScrollMovements.Small:
                        targetValue -= this.uiTimeScrollBar.SmallChange;
                        break;
                    case ScrollMovements.Large:
                        targetValue -= this.uiTimeScrollBar.LargeChange;
                        break;
                }

                this.uiTimeScrollBar.ForceSetValue(targetValue);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Right counterpart of ScrollTime_Left, stopping at Maximum.
        /// </summary>
        public void ScrollTime_Right(ScrollMovements in_ScrollMovement)
        {
            try
            {
                if (!this.uiTimeScrollBar.IsEnabled)
                {
                    return;
                }

                double targetValue = this.uiTimeScrollBar.Value;

                if (targetValue == this.uiTimeScrollBar.Maximum)
                {
                    return;
                }

                switch (in_ScrollMovement)
                {
                    case ScrollMovements.Small:
                        targetValue += this.uiTimeScrollBar.SmallChange;
                        break;
                    case ScrollMovements.Large:
                        targetValue += this.uiTimeScrollBar.LargeChange;
                        break;
                }

                this.uiTimeScrollBar.ForceSetValue(targetValue);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Fit mode uses sec_1 whatever the chart's own scale; Unknown means no chart.
        /// </summary>
        private TimeScales GetTimeScale()
        {
            TimeScales ret = TimeScales.Unknown;

            try
            {
                if (this.ChartDef == null)
                {
                    goto EXIT_POINT;
                }

                if (!this.ChartDef.IsFit)
                {
                    ret = this.ChartDef.TimeScale;
                }
                else
                {
                    ret = TimeScales.sec_1;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// In fit mode the scale is computed so the chart cycle fills the chart width minus both
        /// fit blanks, for example 1000 px of an 1100 px area; otherwise the chart's stored scale
        /// is used. 0 without a chart.
        /// </summary>
        private decimal GetViewScale()
        {
            decimal ret = 0;

            try
            {
                if (this.ChartDef == null)
                {
                    goto EXIT_POINT;
                }

                if (!this.ChartDef.IsFit)
                {
                    ret = this.ChartDef.ViewScale;
                    goto EXIT_POINT;
                }

                double ActualWidth = this.ChartAreaWidth - BlankWidth_Fit * 2;
                ret = CCommon.CalViewScale(this.GetTimeScale(), ActualWidth, this.ChartDef.ChartCycle);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// In normal mode the start time is the scrollbar value. In fit mode it is minus the time
        /// of BlankWidth_Fit pixels, so time 0 appears 50 px from the left edge.
        /// </summary>
        private decimal GetViewStartTime()
        {
            decimal ret = 0.00m;

            try
            {
                if (this.ChartDef == null)
                {
                    goto EXIT_POINT;
                }

                if (!this.ChartDef.IsFit)
                {
                    ret = (decimal)this.uiTimeScrollBar.Value;
                    goto EXIT_POINT;
                }
                ChartConfigInfo confInfo = new ChartConfigInfo()
                {
                    TimeScale = this.TimeScale,
                    ViewScale = this.ViewScale,
                    ViewStartTime = 0,
                };

                ret = -CCommon.XPositionToTimeOnChart(confInfo, BlankWidth_Fit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        EXIT_POINT:
            return ret;
        }

        /// <summary>
        /// Input unit whose direct IO link points at the given output unit, or null when there is
        /// none or no chart is set.
        /// </summary>
        public CUnitDefBase GetDirectIOLinkSrcUnitDef(int in_nOutputUnitNo)
        {
            CUnitDefBase inputUnitDef = null;
            
            try
            {
                if (this.ChartDef == null)
                {
                    goto EXIT_POINT;
                }
                int linkSrcNumber = this.ChartDef.GetDirectIOLinkSrcUnitNo(in_nOutputUnitNo);
                
                if (linkSrcNumber < 0)
                {
                    goto EXIT_POINT;
                }
                inputUnitDef = this.ChartDef.GetUnitDef(UnitTypes.InputUnit, linkSrcNumber);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        EXIT_POINT:
            return inputUnitDef;
        }

        /// <summary>
        /// Identity of a link as drawn: the source and destination drives, each by unit type, unit
        /// number and start time. UpdateLink removes duplicates with List.IndexOf, which calls
        /// Equals(object) here because the struct does not declare IEquatable&lt;LinkInfo&gt;.
        /// </summary>
        private struct LinkInfo
        {
            public CLinkCommandData SrcCommandData;

            public CLinkCommandData DstCommandData;


            public override int GetHashCode()
            {
                return base.GetHashCode();
            }


            public override bool Equals(Object obj)
            {
                if (!(obj is LinkInfo))
                {
                    return false;
                }

                return Equals((LinkInfo)obj);
            }

            /// <summary>
            /// Two links are equal when each end is null on both sides or matches on unit type,
            /// unit number and start time. Start times compare as decimals, so 1.0 and 1.00 are
            /// equal.
            /// </summary>
            public bool Equals(LinkInfo in_other)
            {
                bool ret = false;

                if (    ((this.SrcCommandData == null && in_other.SrcCommandData != null)
                     ||  (this.SrcCommandData != null && in_other.SrcCommandData == null))
                    ||  ((this.SrcCommandData != null && in_other.SrcCommandData != null)
                     && ((this.SrcCommandData.UnitType != in_other.SrcCommandData.UnitType)
                      || (this.SrcCommandData.UnitNo != in_other.SrcCommandData.UnitNo)
                      || (this.SrcCommandData.StartTime != in_other.SrcCommandData.StartTime)
                        )
                      )
                     )
                {
                    goto EXIT_POINT;
                }
                if (    ((this.DstCommandData == null && in_other.DstCommandData != null)
                     ||  (this.DstCommandData != null && in_other.DstCommandData == null))
                    ||  ((this.DstCommandData != null && in_other.DstCommandData != null)
                     && ((this.DstCommandData.UnitType != in_other.DstCommandData.UnitType)
                      || (this.DstCommandData.UnitNo != in_other.DstCommandData.UnitNo)
                      || (this.DstCommandData.StartTime != in_other.DstCommandData.StartTime)
                        )
                      )
                     )
                {
                    goto EXIT_POINT;
                }

                ret = true;

            EXIT_POINT:
                return ret;
            }
        }

        /// <summary>
        /// Everything created for one unit row, so InitUnitList can remove it and the position code
        /// can read its row height. Entries are copied when read from the List, but every member is
        /// a reference to the same UI object.
        /// </summary>
        private struct UnitListItemInfo
        {
            public RowDefinition RowDef;

            public Grid ParentGrid;

            public IUnitListItem UnitListItem;

            public GridSplitter GridSplitter;
        }
    }
}
