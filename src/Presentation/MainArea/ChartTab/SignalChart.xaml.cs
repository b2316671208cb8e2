/*
 * Draws a two-level signal waveform for a chart tab and turns mouse gestures on it into requests
 * to the owning ISignalChartParent. UpdateChart asks GetSignals for the signals in the visible
 * time range plus the nearest signal on each side. It then rebuilds one stepped Polyline, a
 * transparent hit-test segment for each flat stretch between signals, and a visible vertical line
 * with its own hit-test line for each signal in view, reusing pooled Polyline objects. Clicking a
 * flat stretch inserts a signal, double-clicking a signal removes it and right-clicking opens a
 * menu. Dragging a signal shows a preview line, and a background thread can keep the view
 * scrolling near the edges. All time and position conversions use the parent's scale and start
 * time through CCommon, so ChartParent must be set before any update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// SignalChart.xaml の相互作用ロジック
    /// </summary>
    public partial class SignalChart : UserControl
    {
        /// <summary>
        /// Contract the owner implements. It supplies the drive data, view settings and size that
        /// this chart reads on every update, and it receives every edit the user makes here. Edits
        /// are keyed by the signal's start time.
        /// </summary>
        public interface ISignalChartParent
        {
            /// <summary>
            /// Level the waveform starts at before the first entry of DriveDataList; GetSignals and
            /// GetCenterLineYPosition derive later levels from it by list index parity.
            /// </summary>
            bool DefaultSignal { get; }

            /// <summary>
            /// Full size including the margins of uiChartArea; the private ChartWidth and
            /// ChartHeight wrappers subtract those margins.
            /// </summary>
            double ChartWidth { get; }

            double ChartHeight { get; }

            TimeScales TimeScale { get; }

            decimal ViewScale { get; }

            decimal ViewStartTime { get; }

            uint RegisteredSignalNum { get; }

            uint MaxSignalNum { get; }

            /// <summary>
            /// Start time of the selected drive, or null when nothing is selected;
            /// UpdateSelectStatus highlights the matching signal line.
            /// </summary>
            decimal? SelectDriveStartTime { get; }

            /// <summary>
            /// The complete drive-data list. Only CSignalData entries are drawn, but indices into
            /// this whole list decide the waveform's levels.
            /// </summary>
            List<CDriveDataBase> DriveDataList { get; }

            /// <summary>
            /// Called by a left click on a flat stretch with the clicked time, which is never
            /// negative.
            /// </summary>
            void InsertSignal(decimal in_dcInsertTime);

            void EditSignal(decimal in_dcStartTime);

            /// <summary>
            /// Called on a double-click of a signal and from the delete menu item.
            /// </summary>
            void RemoveSignal(decimal in_dcStartTime);

            /// <summary>
            /// Called on a left press on a signal, and on a right press when that signal is not
            /// already selected.
            /// </summary>
            void SelectSignal(decimal in_dcStartTime);

            void EditSignalComment(decimal in_dcStartTime);

            void StartCreateLink(decimal in_dcStartTime);

            /// <summary>
            /// Asked on each drag preview update; a false answer draws the preview in the error
            /// state.
            /// </summary>
            bool IsCanMoveSignal(decimal in_dcStartTime, decimal in_dcMovedStartTime);

            void EditSignalStartTime(decimal in_dcStartTime, decimal dcDefaultStartTime);

            /// <summary>
            /// Used at drop time when the dragged signal has a LinkSrcData; the distance is the new
            /// start time minus the old one.
            /// </summary>
            void EditTimer(CLinkCommandData in_SrcLinkCommandData, decimal in_dcStartTime, decimal in_dcDistance);

            /// <summary>
            /// Called from AutoScrollExec on the UI thread while a drag sits near the left edge.
            /// </summary>
            void ScrollTime_Left(UnitList.ScrollMovements in_ScrollMovement);

            void ScrollTime_Right(UnitList.ScrollMovements in_ScrollMovement);
        }

        /// <summary>
        /// Stroke width of the invisible hit-test polylines, wider than the 3-pixel visible strokes
        /// so the thin lines are easy to point at. A Transparent brush, unlike a null one, still
        /// takes part in WPF hit testing.
        /// </summary>
        private static readonly Double HitTest_Thickness = 10.0;

        // SignalLine（シグナル間の線）の色
        private static readonly Color SignalLine_NormalColor = Color.FromRgb(82, 111, 99);
        private static readonly Color SignalLine_MouseOverColor = Color.FromRgb(255, 180, 100);

        // SignalLine（シグナル間の線）の線の太さ
        private static readonly double SignalLine_NormalThickness = 3.0;
        /// <summary>
        /// Equal to the normal thickness, so hovering the stepped line changes only its color.
        /// </summary>
        private static readonly double SignalLine_BoldThickness = 3.0;

        // Signal（シグナル）の色
        private static readonly Color Signal_NormalColor = Color.FromRgb(82, 111, 99);
        private static readonly Color Signal_MouseOverColor = Color.FromRgb(255, 180, 100);
        private static readonly Color Signal_SelectColor = Color.FromRgb(255, 126, 0);

        // Signal（シグナル）の線の太さ
        private static readonly double Signal_NormalThickness = 3.0;
        /// <summary>
        /// Also equal to the normal thickness, so for signal lines the select and hover states
        /// differ only by color.
        /// </summary>
        private static readonly double Signal_BoldThickness = 3.0;

        /// <summary>
        /// Wraps a Polyline with a three-state look. Selected wins over mouse-over, which wins over
        /// normal. Both highlighted states draw with BoldThickness and the normal state draws with
        /// NormalThickness. Each setter redraws only when its value really changes, and it creates
        /// a new SolidColorBrush each time. Fields start at their type defaults, so an instance
        /// looks as configured only after its colors and thicknesses have been assigned.
        /// </summary>
        private class CSignalPolylineInfo
        {
            public Polyline Polyline;

            private double _NormalThickness;
            private double _BoldThickness;
            private Color _NormalColor;
            private Color _MouseOverColor;
            private Color _SelectColor;
            private bool _IsMouseOver;
            private bool _IsSelected;

            public double NormalThickness
            {
                get { return _NormalThickness; }
                set
                {
                    if (_NormalThickness == value) { return; }
                    _NormalThickness = value;

                    UpdatePolylineColor();
                }
            }
            public double BoldThickness
            {
                get { return _BoldThickness; }
                set
                {
                    if (_BoldThickness == value) { return; }
                    _BoldThickness = value;

                    UpdatePolylineColor();
                }
            }
            public Color NormalColor
            {
                get { return _NormalColor; }
                set
                {
                    if (_NormalColor == value) { return; }
                    _NormalColor = value;

                    UpdatePolylineColor();
                }
            }
            public Color MouseOverColor
            {
                get { return _MouseOverColor; }
                set
                {
                    if (_MouseOverColor == value) { return; }
                    _MouseOverColor = value;

                    UpdatePolylineColor();
                }
            }
            public Color SelectColor
            {
                get { return _SelectColor; }
                set
                {
                    if (_SelectColor == value) { return; }
                    _SelectColor = value;

                    UpdatePolylineColor();
                }
            }
            public bool IsMouseOver
            {
                get { return _IsMouseOver; }
                set
                {
                    if (_IsMouseOver == value) { return; }
                    _IsMouseOver = value;

                    UpdatePolylineColor();
                }
            }
            public bool IsSelected
            {
                get { return _IsSelected; }
                set
                {
                    if (_IsSelected == value) { return; }
                    _IsSelected = value;

                    UpdatePolylineColor();
                }
            }
            /// <summary>
            /// Throws NullReferenceException for a null Polyline, then paints it at once with
            /// whatever the fields hold, which are still their defaults here.
            /// </summary>
            public CSignalPolylineInfo(Polyline in_Polyline)
            {
                if (in_Polyline == null)
                {
                    throw new System.NullReferenceException();
                }

                Polyline = in_Polyline;

                UpdatePolylineColor();
            }
            /// <summary>
            /// Example: with IsSelected and IsMouseOver both true the line gets SelectColor. After
            /// IsSelected goes false, the same call gives MouseOverColor with BoldThickness.
            /// </summary>
            private void UpdatePolylineColor()
            {
                if (IsSelected)
                {
                    Polyline.Stroke = new SolidColorBrush(SelectColor);
                    Polyline.StrokeThickness = BoldThickness;
                }
                else if (IsMouseOver)
                {
                    Polyline.Stroke = new SolidColorBrush(MouseOverColor);
                    Polyline.StrokeThickness = BoldThickness;
                }
                else
                {
                    Polyline.Stroke = new SolidColorBrush(NormalColor);
                    Polyline.StrokeThickness = NormalThickness;
                }
            }
        }

        /// <summary>
        /// Set by the owner. Every private wrapper below checks it first and reports
        /// MAWErrorCode.NG through CMAException when it is null.
        /// </summary>
        public ISignalChartParent ChartParent;

        private bool _IsCanCreateLink = true;

        /// <summary>
        /// Shows or collapses the create-link item of the signal context menu; the item's
        /// visibility is touched only when the value changes.
        /// </summary>
        public bool IsCanCreateLink
        {
            get { return _IsCanCreateLink; }
            set
            {
                if (_IsCanCreateLink == value) { return; }
                _IsCanCreateLink = value;
                if (_IsCanCreateLink == false)
                {
                    uiMenuItem_CreateLink.Visibility = Visibility.Collapsed;
                }
                else
                {
                    uiMenuItem_CreateLink.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Forwards the parent's value after calling CMAException.ThrowMAException with
        /// MAWErrorCode.NG when ChartParent is null; the wrappers below follow the same pattern.
        /// </summary>
        private bool DefaultSignal
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.DefaultSignal;
            }
        }
        /// <summary>
        /// Drawable width: the parent's width minus the left and right margins of uiChartArea. For
        /// example, 820 with 10-pixel margins gives 800. Every x position in the chart is measured
        /// against this width.
        /// </summary>
        private double ChartWidth
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.ChartWidth - (uiChartArea.Margin.Left + uiChartArea.Margin.Right);
            }
        }
        /// <summary>
        /// Drawable height, computed the same way from the top and bottom margins; y runs from 0 at
        /// the top to this value at the bottom.
        /// </summary>
        private double ChartHeight
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.ChartHeight - (uiChartArea.Margin.Top + uiChartArea.Margin.Bottom);
            }
        }
        private TimeScales TimeScale
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.TimeScale;
            }
        }
        private decimal ViewScale
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.ViewScale;
            }
        }
        private decimal ViewStartTime
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.ViewStartTime;
            }
        }

        private uint RegisteredSignalNum
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.RegisteredSignalNum;
            }
        }
        private uint MaxSignalNum
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.MaxSignalNum;
            }
        }
        private decimal? SelectDriveStartTime
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.SelectDriveStartTime;
            }
        }
        private List<CDriveDataBase> DriveDataList
        {
            get
            {
                if (ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return ChartParent.DriveDataList;
            }
        }

        /// <summary>
        /// Builds a fresh ChartConfigInfo from the parent's time scale, view scale and start time
        /// on every read, so each conversion sees the current scroll and zoom. It is filled field
        /// by field without new, so it is a struct and each caller gets its own copy.
        /// </summary>
        private ChartConfigInfo ChartCfgInfo
        {
            get
            {
                ChartConfigInfo cfg;

                cfg.TimeScale = TimeScale;
                cfg.ViewScale = ViewScale;
                cfg.ViewStartTime = ViewStartTime;

                return cfg;
            }
        }

        /// <summary>
        /// Level of the waveform at the left edge of the view. GetSignals writes it during
        /// UpdateChart and UpdateSignalLine reads it.
        /// </summary>
        private bool StartSignal;

        /// <summary>
        /// Signals in view, sorted. Index 0 holds the nearest signal before the range and the last
        /// index holds the nearest one after it. Either boundary entry is null when no such signal
        /// exists, so after GetSignals the list has at least two entries. It is null after
        /// InitChart.
        /// </summary>
        private List<CSignalData> ViewSignalData;

        /// <summary>
        /// The single stepped line across the whole view; hovering any flat stretch highlights all
        /// of it.
        /// </summary>
        private CSignalPolylineInfo SignalLineInfo;
        /// <summary>
        /// One transparent segment for each flat stretch of uiSignalLine, so Count equals
        /// ViewSignalData.Count - 1 after an update.
        /// </summary>
        private List<Polyline> SignalLineHitTestList = new List<Polyline>();

        /// <summary>
        /// One visible vertical line for each signal in view, paired by index with
        /// SignalHitTestList; both hold ViewSignalData.Count - 2 entries after an update.
        /// </summary>
        private List<CSignalPolylineInfo> SignalInfoList = new List<CSignalPolylineInfo>();
        private List<Polyline> SignalHitTestList = new List<Polyline>();

        /// <summary>
        /// Maps each flat-stretch hit-test segment to the time between its two neighboring signals.
        /// The value is null when a neighbor is a missing boundary entry. UpdateSignalLineHitTest
        /// rebuilds it and the tooltip code reads it.
        /// </summary>
        private Dictionary<Polyline, decimal?> BetweenList = new Dictionary<Polyline, decimal?>();

        /// <summary>
        /// Cursor position of a left press on a signal, in this control's coordinates. It stays
        /// non-null until the cursor moves 3 pixels horizontally, which starts the drag, or until
        /// the button is released.
        /// </summary>
        private Point? ButtonDownPos = null;

        private CSignalData ContextMenuParent = null;

        /// <summary>
        /// The preview line shown while dragging. At most one exists at a time, because
        /// ShowSignalPreview removes any previous preview.
        /// </summary>
        private CSignalPolylineInfo TempSignalPolylineInfo;

        private CSignalData DragSignalData;

        private bool IsDragSignal = false;
        /// <summary>
        /// Horizontal offset between the cursor and the dragged signal's line when the drag starts.
        /// It is subtracted later so the preview keeps its place relative to the cursor instead of
        /// jumping under it.
        /// </summary>
        private double DragSignalDistance = 0;

        /// <summary>
        /// Background thread that repeatedly scrolls the view while a drag is near an edge; null
        /// when no auto scroll runs.
        /// </summary>
        private Thread AutoScrollThread;
        private AutoScrollDirections AutoScrollDirection;
        /// <summary>
        /// Read by the running thread on every tick, so changing it alters the scroll step without
        /// restarting the thread.
        /// </summary>
        private UnitList.ScrollMovements AutoScrollMovement;
        private enum AutoScrollDirections
        {
            Left,
            Right
        }



        /// <summary>
        /// _IsCanCreateLink is assigned directly below, bypassing the setter's change check, so the
        /// menu item's visibility is also set explicitly.
        /// </summary>
        public SignalChart()
        {
            InitializeComponent();

            // 内部変数
            StartSignal = false;

            // シグナル間の線
            SignalLineInfo = new CSignalPolylineInfo(uiSignalLine);
            // The stepped line uses its mouse-over color as its select color as well.
            SignalLineInfo.NormalColor = SignalLine_NormalColor;
            SignalLineInfo.MouseOverColor = SignalLine_MouseOverColor;
            SignalLineInfo.SelectColor = SignalLine_MouseOverColor;
            SignalLineInfo.NormalThickness = SignalLine_NormalThickness;
            SignalLineInfo.BoldThickness = SignalLine_BoldThickness;

            // Thin gray reference line; UpdateSignalLine places its two points along the bottom
            // edge of the drawing area.
            uiDefaultSignalLine.Stroke = new SolidColorBrush(Colors.Gray);
            uiDefaultSignalLine.StrokeThickness = 1.0;


            // シグナル間の線のMouse用の当たり判定
            SignalLineHitTestList = new List<Polyline>();

            // シグナル情報
            SignalInfoList = new List<CSignalPolylineInfo>();

            // シグナルのMouse用の当たり判定
            SignalHitTestList = new List<Polyline>();

            // シグナル間のMouse用の当たり判定
            BetweenList = new Dictionary<Polyline, decimal?>();

            // 右クリックメニュー対象
            ContextMenuParent = null;

            // リンク開始許可
            _IsCanCreateLink = true;
            uiMenuItem_CreateLink.Visibility = Visibility.Visible;
        }

        // 描画のアップデート
        public void InitChart()
        {
            // Clears the chart. It hides the area, removes every pooled hit-test line and visible
            // signal line, and drops ViewSignalData, so the next UpdateChart rebuilds everything
            // from empty pools. The stepped uiSignalLine keeps its points but is hidden along with
            // the area.
            try
            {
                uiChartArea.Visibility = Visibility.Hidden;

                while (SignalLineHitTestList.Count > 0)
                {
                    RemoveSignalLineHitTest();
                }

                while (SignalInfoList.Count > 0)
                {
                    RemoveSignalInfo();
                }
                while (SignalHitTestList.Count > 0)
                {
                    RemoveSignalHitTest();
                }

                ViewSignalData = null;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Splits the signals of DriveDataList by StartTime into those before the start, those
        /// inside the inclusive range and those after the end. Only the latest signal before and
        /// the earliest signal after are kept. They frame the sorted in-range list at index 0 and
        /// at the end, and each is null when absent. Example: with signals at 1, 3, 5 and 9, a
        /// range of 2 to 6 gives [1, 3, 5, 9] and a range of 0 to 6 gives [null, 1, 3, 5, 9].
        /// </summary>
        private void GetSignals(decimal in_dcStartTime, decimal in_dcEndTime, out List<CSignalData> out_SignalList, out bool out_bDefaultSignal)
        {
            CSignalData beforeSignal = null;
            CSignalData afterSignal = null;

            out_SignalList = new List<CSignalData>();

            out_bDefaultSignal = DefaultSignal;

            try
            {
                // 指定範囲内の信号と終点の前後のデータを探す
                foreach (CDriveDataBase data in DriveDataList)
                {
                    CSignalData signalData = data as CSignalData;
                    if (signalData == null) { continue; }

                    if (signalData.StartTime < in_dcStartTime)
                    {
                        if (beforeSignal == null || beforeSignal.StartTime < signalData.StartTime)
                        {
                            beforeSignal = signalData;
                        }
                    }
                    else if (in_dcEndTime < signalData.StartTime)
                    {
                        if (afterSignal == null || signalData.StartTime < afterSignal.StartTime)
                        {
                            afterSignal = signalData;
                        }
                    }
                    else
                    {
                        out_SignalList.Add(signalData);
                    }
                }

                // Sort uses CSignalData's default ordering. It runs before the boundary entries
                // are added, so the possible nulls never take part in it.
                out_SignalList.Sort();

                out_SignalList.Insert(0, beforeSignal);
                out_SignalList.Add(afterSignal);

                // startTimeの前のbeforeSignalがデフォルト信号だった場合
                if (beforeSignal != null && DriveDataList.IndexOf(beforeSignal) % 2 == 0)
                {
                    out_bDefaultSignal = !out_bDefaultSignal;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Rebuilds the drawing for the current view. Without a parent it clears the chart. With a
        /// zero or negative size, or no data list, it returns and leaves the previous drawing in
        /// place. The order of the steps matters. UpdateSignalLine lays out the points that the
        /// hit-test and signal steps copy, and UpdateSelectStatus needs the SignalInfoList that
        /// UpdateSignals sizes.
        /// </summary>
        public void UpdateChart()
        {
            decimal EndTime = 0m;

            try
            {
                if (ChartParent == null) { InitChart(); return; }

                // 高さか幅が0の場合アップデート不要
                if (ChartHeight <= 0
                    || ChartWidth <= 0) { return; }

                if (DriveDataList == null) { return; }

                // Time at the right edge of the drawable width, which closes the visible range.
                EndTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, ChartWidth);

                // 現在の表示範囲のシグナルリストを取得
                GetSignals(ViewStartTime, EndTime, out ViewSignalData, out StartSignal);

                uiChartArea.Visibility = Visibility.Visible;

                UpdateSignalLine();
                UpdateSignalLineHitTest();
                UpdateSignals();
                UpdateSelectStatus();
                UpdateAssist();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        // シグナル間のシグナル（四角線）
        private void UpdateSignalLine()
        {
            // Lays out uiSignalLine as a square wave with 2 + (n - 2) * 2 points for n entries of
            // ViewSignalData. There is a start point 10 pixels left of the view, two points at
            // each visible signal (one on each level), and an end point 10 pixels past the right
            // edge. Example: n = 4 gives 6 points: [0] at x = -10, [1] and [2] at the first
            // signal, [3] and [4] at the second, and [5] at ChartWidth + 10.
            double MinPossitionY;
            double MaxPossitionY;
            bool bStart = StartSignal;

            try
            {
                // デフォルト信号ではない場合
                if (DefaultSignal == false)
                {
                    MinPossitionY = 0;
                    MaxPossitionY = ChartHeight;
                }
                // デフォルト信号の場合
                else
                {
                    MinPossitionY = ChartHeight;
                    MaxPossitionY = 0;
                }

                // シグナルラインの線の長さがリストに満たない場合は
                while (uiSignalLine.Points.Count - 2 < (ViewSignalData.Count - 2) * 2)
                {
                    // 必要なサイズ分ポリゴン情報を追加する
                    uiSignalLine.Points.Add(new Point());
                }

                // リストサイズが超えている場合は
                while (uiSignalLine.Points.Count - 2 > (ViewSignalData.Count - 2) * 2)
                {
                    // 余分なポリゴン情報を削除する
                    uiSignalLine.Points.RemoveAt(0);
                }



                // 開始シグナルポリゴン処理
                uiSignalLine.Points[0] = new Point(-10, (bStart) ? MinPossitionY : MaxPossitionY);

                // Each signal draws a vertical edge: point 2i - 1 holds the level before it, point
                // 2i the level after it, and then bStart flips. Extra points were removed from the
                // front of the collection, which does not matter because every point is rewritten
                // here.
                for (int i = 1; i < ViewSignalData.Count - 1; i++)
                {
                    CSignalData signalData = ViewSignalData[i];

                    // The loop skips index 0 and the last index, the only entries GetSignals can
                    // leave null.
                    if (signalData == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }

                    //変数設定
                    double dXPos = 0d;

                    // Xの座標を取得
                    dXPos = (double)CCommon.TimeToXPositionOnChart(ChartCfgInfo, signalData.StartTime);

                    uiSignalLine.Points[i * 2 - 1] = new Point(dXPos, (bStart) ? MinPossitionY : MaxPossitionY);
                    uiSignalLine.Points[i * 2] = new Point(dXPos, (bStart) ? MaxPossitionY : MinPossitionY);

                    bStart = !bStart;
                }

                // After the loop, bStart holds the level after the last visible signal, and the
                // end point carries that level to the right edge.
                uiSignalLine.Points[uiSignalLine.Points.Count - 1] = new Point(ChartWidth + 10, (bStart) ? MinPossitionY : MaxPossitionY);

                // The gray reference line spans the same 10-pixel overhang along the bottom edge.
                uiDefaultSignalLine.Points[0] = new Point(-10, ChartHeight);
                uiDefaultSignalLine.Points[1] = new Point(ChartWidth + 10, ChartHeight);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Gives each of the n - 1 flat stretches of uiSignalLine a transparent segment from point
        /// 2i to point 2i + 1, so it must run after UpdateSignalLine. Example: n = 4 gives segments
        /// over points 0-1, 2-3 and 4-5. The pool is resized first so that its indices line up with
        /// the stretches.
        /// </summary>
        private void UpdateSignalLineHitTest()
        {
            try
            {
                // 残りなければ追加
                while (SignalLineHitTestList.Count < ViewSignalData.Count - 1)
                {
                    AddSignalLineHitTest();
                }
                // 多ければ削除
                while (SignalLineHitTestList.Count > ViewSignalData.Count - 1)
                {
                    RemoveSignalLineHitTest();
                }

                // Cleared before refilling because the same pooled polylines come back as keys,
                // and Dictionary.Add throws on a duplicate key.
                BetweenList.Clear();

                for (int i = 0; i < ViewSignalData.Count - 1; i++)
                {
                    Point startPos = uiSignalLine.Points[i * 2];
                    Point endPos = uiSignalLine.Points[i * 2 + 1];
                    Polyline hitTestPolyline = SignalLineHitTestList[i];

                    decimal? betweenTime = null;

                    //当たり判定情報
                    hitTestPolyline.Points[0] = startPos;
                    hitTestPolyline.Points[1] = endPos;

                    if (ViewSignalData[i] != null && ViewSignalData[i + 1] != null)
                    {
                        // Example: neighbors at 2.5 and 4.0 give 1.5. The first stretch keeps null
                        // when index 0 is empty, meaning no earlier signal exists.
                        betweenTime = ViewSignalData[i + 1].StartTime - ViewSignalData[i].StartTime;
                    }

                    BetweenList.Add(hitTestPolyline, betweenTime);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        // SignalLineのマウスイベント用
        private void AddSignalLineHitTest()
        {
            // Creates one transparent, round-capped two-point segment and wires its hover and
            // click handlers. It adds the segment to uiSignalLineHitTestsArea and to the pool, and
            // UpdateSignalLineHitTest sets its points.
            Polyline newPolyline = null;

            try
            {
                newPolyline = new Polyline();
                newPolyline.Stroke = new SolidColorBrush(Colors.Transparent);
                newPolyline.StrokeThickness = HitTest_Thickness;
                newPolyline.Points.Add(new Point());
                newPolyline.Points.Add(new Point());
                newPolyline.StrokeStartLineCap = PenLineCap.Round;
                newPolyline.StrokeEndLineCap = PenLineCap.Round;

                newPolyline.MouseEnter += new MouseEventHandler(SignalLineHitTest_MouseEnter);
                newPolyline.MouseLeave += new MouseEventHandler(SignalLineHitTest_MouseLeave);
                newPolyline.MouseLeftButtonDown += new MouseButtonEventHandler(SignalLineHitTest_MouseLeftButtonDown);

                uiSignalLineHitTestsArea.Children.Add(newPolyline);

                SignalLineHitTestList.Add(newPolyline);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Takes the first pooled segment, unhooks the handlers added in AddSignalLineHitTest, and
        /// removes it from the panel and the pool. An empty pool is a no-op. Unsubscribing with a
        /// new delegate works because delegates compare equal by target and method.
        /// </summary>
        private void RemoveSignalLineHitTest()
        {
            Polyline polyline = null;

            try
            {
                // ないなら無視
                if (SignalLineHitTestList.Count <= 0) { return; }

                polyline = SignalLineHitTestList[0];

                polyline.MouseEnter -= new MouseEventHandler(SignalLineHitTest_MouseEnter);
                polyline.MouseLeave -= new MouseEventHandler(SignalLineHitTest_MouseLeave);
                polyline.MouseLeftButtonDown -= new MouseButtonEventHandler(SignalLineHitTest_MouseLeftButtonDown);

                uiSignalLineHitTestsArea.Children.Remove(polyline);

                SignalLineHitTestList.Remove(polyline);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Grows or shrinks the visible lines and their hit-test twins together, so both hold n - 2
        /// entries. It then gives signal i (1 to n - 2) the vertical edge at points 2i - 1 and 2i
        /// of uiSignalLine, stored at pool index i - 1. Example: with n = 4, ViewSignalData[2] uses
        /// points 3 and 4 and pool index 1.
        /// </summary>
        private void UpdateSignals()
        {
            try
            {
                while (SignalInfoList.Count < ViewSignalData.Count - 2)
                {
                    AddSignalInfo();
                    AddSignalHitTest();
                }

                while (SignalInfoList.Count > ViewSignalData.Count - 2)
                {
                    RemoveSignalInfo();
                    RemoveSignalHitTest();
                }


                for (int i = 1; i < ViewSignalData.Count - 1; i++)
                {
                    CSignalData signalData = ViewSignalData[i];
                    CSignalPolylineInfo signalInfo = SignalInfoList[i - 1];
                    Polyline hitTestPolyline = SignalHitTestList[i - 1];

                    Point startPos;
                    Point endPos;

                    string toolTipString = "";


                    //変数設定
                    startPos = uiSignalLine.Points[i * 2 - 1];
                    endPos = uiSignalLine.Points[i * 2];

                    // ポリゴン情報
                    signalInfo.Polyline.Points[0] = startPos;
                    signalInfo.Polyline.Points[1] = endPos;

                    //当たり判定情報　
                    hitTestPolyline.Points[0] = startPos;
                    hitTestPolyline.Points[1] = endPos;

                    //タグ情報
                    toolTipString = String.Format(
                        YeResource.GetString("WCHART_SG_CMT_SIG"),
                        signalData.CommentTitle,
                        signalData.StartTime);

                    // The tooltip goes on the hit-test line because that line receives the mouse.
                    // Its text is the WCHART_SG_CMT_SIG resource format filled with the signal's
                    // comment title and start time.
                    hitTestPolyline.ToolTip = toolTipString;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        // Signalの表示用
        private void AddSignalInfo()
        {
            // Creates a visible two-point line with the signal colors and adds it to uiSignalArea
            // and SignalInfoList. It carries no handlers, since its twin from AddSignalHitTest
            // takes the mouse events.
            try
            {
                Polyline newPolyline = new Polyline();
                newPolyline.Points.Add(new Point());
                newPolyline.Points.Add(new Point());
                newPolyline.StrokeStartLineCap = PenLineCap.Round;
                newPolyline.StrokeEndLineCap = PenLineCap.Round;

                CSignalPolylineInfo signalInfo = new CSignalPolylineInfo(newPolyline);
                signalInfo.NormalColor = Signal_NormalColor;
                signalInfo.MouseOverColor = Signal_MouseOverColor;
                signalInfo.SelectColor = Signal_SelectColor;
                signalInfo.NormalThickness = Signal_NormalThickness;
                signalInfo.BoldThickness = Signal_BoldThickness;

                uiSignalArea.Children.Add(newPolyline);
                SignalInfoList.Add(signalInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        private void RemoveSignalInfo()
        {
            // Drops the first visible line from the panel and the list, and clears the wrapper's
            // Polyline reference; an empty list is a no-op.
            try
            {
                // ないなら無視
                if (SignalInfoList.Count <= 0) { return; }

                CSignalPolylineInfo signalInfo = SignalInfoList[0];

                uiSignalArea.Children.Remove(signalInfo.Polyline);
                signalInfo.Polyline = null;
                SignalInfoList.Remove(signalInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        // SignalのMouseイベント用のポリゴン作成（太線）
        private void AddSignalHitTest()
        {
            Polyline newPolyline = null;

            // Built like AddSignalLineHitTest, but it also wires a right-button handler that opens
            // the context menu.
            try
            {
                newPolyline = new Polyline();
                newPolyline.Stroke = new SolidColorBrush(Colors.Transparent);
                newPolyline.StrokeThickness = HitTest_Thickness;
                newPolyline.Points.Add(new Point());
                newPolyline.Points.Add(new Point());
                newPolyline.StrokeStartLineCap = PenLineCap.Round;
                newPolyline.StrokeEndLineCap = PenLineCap.Round;

                newPolyline.MouseEnter += new MouseEventHandler(SignalHitTest_MouseEnter);
                newPolyline.MouseLeave += new MouseEventHandler(SignalHitTest_MouseLeave);
                newPolyline.MouseLeftButtonDown += new MouseButtonEventHandler(SignalHitTest_MouseLeftButtonDown);
                newPolyline.MouseRightButtonDown += new MouseButtonEventHandler(SignalHitTest_MouseRightButtonDown);

                uiSignalHitTestsArea.Children.Add(newPolyline);

                SignalHitTestList.Add(newPolyline);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        private void RemoveSignalHitTest()
        {
            Polyline polyline = null;

            // Undoes the four subscriptions made in AddSignalHitTest before removing the first
            // pooled line; an empty pool is a no-op.
            try
            {
                // ないなら無視
                if (SignalHitTestList.Count <= 0) { return; }

                polyline = SignalHitTestList[0];

                polyline.MouseEnter -= new MouseEventHandler(SignalHitTest_MouseEnter);
                polyline.MouseLeave -= new MouseEventHandler(SignalHitTest_MouseLeave);
                polyline.MouseLeftButtonDown -= new MouseButtonEventHandler(SignalHitTest_MouseLeftButtonDown);
                polyline.MouseRightButtonDown -= new MouseButtonEventHandler(SignalHitTest_MouseRightButtonDown);

                uiSignalHitTestsArea.Children.Remove(polyline);

                SignalHitTestList.Remove(polyline);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        public void UpdateSelectStatus()
        {
            CSignalPolylineInfo SelectSignalLineInfo = null;

            // Highlights at most one signal: the one whose start time equals SelectDriveStartTime,
            // looked up through DriveDataList and ViewSignalData. When nothing is selected, the
            // selected drive is not a signal, or it is out of view, the lookup gives null and
            // every line is cleared. Being public, it can run on its own without rebuilding the
            // chart.
            try
            {
                // 選択しているドライブを取得
                if (SelectDriveStartTime != null)
                {
                    SelectSignalLineInfo = GetSignalInfoByStartTime(SelectDriveStartTime.Value);
                }

                // ハイライトの更新
                foreach (CSignalPolylineInfo signalInfo in SignalInfoList)
                {
                    if (signalInfo == SelectSignalLineInfo)
                    {
                        signalInfo.IsSelected = true;
                    }
                    else
                    {
                        signalInfo.IsSelected = false;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        private string GetSignalLineToolTipText(Polyline in_Polyline)
        {
            decimal? betweenTime = null;

            string tooltip = "";

            // Builds the tooltip for a flat stretch. The first line shows the registered and
            // maximum signal counts. When BetweenList holds a non-null gap for this segment, a
            // second line shows that gap, passed to CCommon.DecimalToString with 2.
            try
            {
                tooltip = String.Format(YeResource.GetString("WCHART_SG_REGIST_SIG"), RegisteredSignalNum, MaxSignalNum);
                if (BetweenList.TryGetValue(in_Polyline, out betweenTime))
                {
                    if (betweenTime == null) { return tooltip; }
                    tooltip += "\r\n" + String.Format(YeResource.GetString("WCHART_SG_BTTIME"), CCommon.DecimalToString(betweenTime.Value, 2));
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return tooltip;
        }

        #region シグナル間シグナル

        private void SignalLineHitTest_MouseEnter(object sender, MouseEventArgs e)
        {
            Polyline polyline = null;

            try
            {
                // Hovering any segment highlights the whole stepped line, because all segments
                // share SignalLineInfo. The tooltip is built at hover time so its counts and gaps
                // are current.
                SignalLineInfo.IsMouseOver = true;

                polyline = e.Source as Polyline;
                if (polyline == null) { return; }

                polyline.ToolTip = GetSignalLineToolTipText(polyline);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalLineHitTest_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                SignalLineInfo.IsMouseOver = false;
                if (e.Source as Polyline == null) { return; }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalLineHitTest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point clickPosition;
            decimal clickTime = 0;
            
            // Converts the click's x inside uiChartArea into a time and asks the parent to insert
            // a signal there; clicks left of time zero are ignored.
            try
            {
                // クリックされた時間を求める
                clickPosition = e.GetPosition(uiChartArea);
                clickTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, clickPosition.X);

                // クリック時間が0より小さい場合は何もしない
                if (clickTime < 0)
                {
                    return;
                }

                // 通知
                ChartParent.InsertSignal(clickTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion
        #region Signal-------------------------------------------------
        private CSignalPolylineInfo GetSignalInfoBySignalHitTest(Polyline in_polyline)
        {
            int index = -1;
            CSignalPolylineInfo signalInfo = null;

            try
            {
                // Hit-test lines and visible lines share indices, so the pool index is the answer.
                // An unknown polyline, or a visible list too short for that index, gives null.
                index = SignalHitTestList.IndexOf(in_polyline);

                if (index < 0) { return null; }
                if (SignalInfoList.Count < index + 1) { return null; }

                signalInfo = SignalInfoList[index];
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return signalInfo;
        }

        private CSignalPolylineInfo GetSignalInfoBySignalData(CSignalData in_SignalData)
        {
            CSignalPolylineInfo signalInfo = null;

            int index = -1;

            try
            {
                // Maps a signal to its visible line through its ViewSignalData index minus one.
                // The boundary entries at index 0 and the last index have no line, and IndexOf
                // gives -1 for a signal not in view; each of these returns null. Example: index 3
                // maps to SignalInfoList[2].
                index = ViewSignalData.IndexOf(in_SignalData);
                if (index <= 0 || ViewSignalData.Count - 1 == index) { return null; }

                index -= 1;

                if (SignalInfoList.Count < index + 1) { return null; }

                signalInfo = SignalInfoList[index];
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return signalInfo;
        }

        private CSignalPolylineInfo GetSignalInfoByStartTime(decimal in_dcStartTime)
        {
            CSignalPolylineInfo signalInfo = null;

            CSignalData signalData;

            try
            {
                // Finds the drive data at exactly this start time; data that is not a signal, or
                // that is out of view, gives null.
                signalData = CDriveDataBase.GetDriveData(DriveDataList, in_dcStartTime) as CSignalData;
                if (signalData == null) { return null; }

                signalInfo = GetSignalInfoBySignalData(signalData);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return signalInfo;
        }

        private void SignalHitTest_MouseEnter(object sender, MouseEventArgs e)
        {
            CSignalPolylineInfo signalInfo = null;

            try
            {
                // パラメータがPolyline以外の場合、無処理
                if ((e.Source as Polyline) == null) { return; }

                // パラメータに対応したSignalHitTestを取得
                signalInfo = GetSignalInfoBySignalHitTest(e.Source as Polyline);

                // 取得失敗時、無処理
                if (signalInfo == null) { return; }

                signalInfo.IsMouseOver = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalHitTest_MouseLeave(object sender, MouseEventArgs e)
        {
            CSignalPolylineInfo signalInfo = null;

            try
            {
                // パラメータがPolyline以外の場合、無処理
                if ((e.Source as Polyline) == null) { return; }

                // パラメータに対応したSignalHitTestを取得
                signalInfo = GetSignalInfoBySignalHitTest(e.Source as Polyline);

                // 取得失敗時、無処理
                if (signalInfo == null) { return; }

                signalInfo.IsMouseOver = false;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalHitTest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CSignalData signalData = null;

            try
            {
                // Starts a possible drag. Mouse capture is taken first, even before the source
                // check, so later moves and the release reach this control after the cursor leaves
                // the line. The parent selects the signal, the press position is stored and the
                // drag state is reset. The drag itself begins only in SignalChart_MouseMove.
                this.CaptureMouse();

                // パラメータがPolyline以外の場合、無処理
                if ((e.Source as Polyline) == null) { return; }

                // パラメータに対応したシグナルを取得
                signalData = GetSignalDataBySignalHitTest(e.Source as Polyline);

                // 取得失敗時、無処理
                if (signalData == null) { return; }

                // 選択シグナルを選択
                ChartParent.SelectSignal(signalData.StartTime);

                ButtonDownPos = e.GetPosition(this);

                IsDragSignal = false;
                DragSignalData = signalData;
                DragSignalDistance = 0;

                // ダブルクリックの場合
                if (e.ClickCount >= 2)
                {
                    ButtonDownPos = null;
                    IsDragSignal = false;
                    DragSignalData = null;
                    DragSignalDistance = 0;

                    // 削除
                    ChartParent.RemoveSignal(signalData.StartTime);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalChart_MouseMove(object sender, MouseEventArgs e)
        {
            // Works in two phases. While ButtonDownPos is set, it waits for 3 pixels of horizontal
            // travel before turning the press into a drag and showing the preview. During a drag,
            // it moves the preview and starts, changes or stops auto scroll depending on where the
            // cursor is. Vertical movement alone never starts a drag.
            try
            {
                // 現在のマウス位置を取得
                Point pos = e.GetPosition(this);

                if (ButtonDownPos != null)
                {
                    double distance;

                    // 移動していない場合は無処理
                    distance = pos.X - ButtonDownPos.Value.X;
                    if (Math.Abs(distance) < 3) { return; }

                    ButtonDownPos = null;
                    IsDragSignal = true;

                    // distance is reused here for the signal's current x. Example: the signal at x
                    // = 200 and the cursor at x = 205 give an offset of 5, so a cursor later at
                    // 305 previews the signal at x = 300.
                    distance = CCommon.TimeToXPositionOnChart(ChartCfgInfo, DragSignalData.StartTime);
                    DragSignalDistance = pos.X - distance;

                    // The preview starts unbolded; UpdateDragPreview sets the error state on later
                    // moves.
                    ShowSignalPreview(DragSignalData, false);
                }
                else if (IsDragSignal)
                {
                    UpdateDragPreview();

                    // Edge zones are in control coordinates. The outer 40 pixels on each side
                    // scroll Large and the next 40 pixels scroll Small. Example: with ActualWidth
                    // 1000, x = 970 scrolls right Large, x = 930 right Small, x = 50 left Small,
                    // and x = 500 stops the thread. The 40-pixel rectangles are tested first
                    // because they lie inside the 80-pixel ones.
                    Rect leftScrollRect = new Rect(new Size(80, this.ActualHeight));
                    Rect leftBoldScrollRect = new Rect(new Size(40, this.ActualHeight));
                    Rect rightScrollRect = new Rect(new Size(80, this.ActualHeight));
                    rightScrollRect.Offset(this.ActualWidth - 80, 0);
                    Rect rightBoldScrollRect = new Rect(new Size(40, this.ActualHeight));
                    rightBoldScrollRect.Offset(this.ActualWidth - 40, 0);

                    if (rightBoldScrollRect.Contains(pos))
                    {
                        StartAutoScrollThread(AutoScrollDirections.Right, UnitList.ScrollMovements.Large);
                    }
                    else if (rightScrollRect.Contains(pos))
                    {
                        StartAutoScrollThread(AutoScrollDirections.Right, UnitList.ScrollMovements.Small);
                    }
                    else if (leftBoldScrollRect.Contains(pos))
                    {
                        StartAutoScrollThread(AutoScrollDirections.Left, UnitList.ScrollMovements.Large);
                    }
                    else if (leftScrollRect.Contains(pos))
                    {
                        StartAutoScrollThread(AutoScrollDirections.Left, UnitList.ScrollMovements.Small);
                    }
                    else
                    {
                        if (AutoScrollThread != null)
                        {
                            AutoScrollThread.Abort();
                            AutoScrollThread = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void UpdateDragPreview()
        {
            // Recomputes the previewed time from the current cursor position, because it also runs
            // on auto scroll ticks where no mouse event supplies one. The time is the cursor x
            // minus the drag offset, clamped to 0 through CCommonDef.Chart_Time_Max and passed to
            // GetNearbyNum with step 0.01.
            try
            {
                if (!IsDragSignal) { return; }

                Point pos = Mouse.GetPosition(this);

                decimal currentTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, pos.X - DragSignalDistance);

                if (currentTime < 0) { currentTime = 0; }
                if (currentTime > CCommonDef.Chart_Time_Max) { currentTime = CCommonDef.Chart_Time_Max; }
                currentTime = CCommon.GetNearbyNum(currentTime, 0.01m);

                // The error state is shown through the preview's IsSelected, which draws its
                // select color.
                bool isError = !ChartParent.IsCanMoveSignal(DragSignalData.StartTime, currentTime);

                // A clone takes the new time, so the real signal stays unchanged until the drop.
                CSignalData moveSignalData = DragSignalData.Clone() as CSignalData;
                moveSignalData.UpdateStartTime(currentTime, true);
                UpdateSignalPreview(moveSignalData, isError);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void SignalChart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Always releases capture and resets the drag state, so a plain click without movement
            // simply ends here.
            try
            {
                Point pos = e.GetPosition(this);

                this.ReleaseMouseCapture();

                if (IsDragSignal)
                { 
                    // After a drag, auto scroll stops first. The drop time is then computed from
                    // the release position with the same clamp and 0.01 step as the preview.
                    if (AutoScrollThread != null)
                    {
                        AutoScrollThread.Abort();
                        AutoScrollThread = null;
                    }

                    decimal currentTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, pos.X - DragSignalDistance);

                    if (currentTime < 0) { currentTime = 0; }
                    if (currentTime > CCommonDef.Chart_Time_Max) { currentTime = CCommonDef.Chart_Time_Max; }
                    currentTime = CCommon.GetNearbyNum(currentTime, 0.01m);

                    // An unlinked signal is moved with EditSignalStartTime. A signal with a link
                    // source goes to EditTimer with the time shift instead; for example, dragging
                    // from 4.00 to 5.25 sends 1.25.
                    if (DragSignalData.LinkSrcData == null)
                    {
                        ChartParent.EditSignalStartTime(DragSignalData.StartTime, currentTime);
                    }
                    else
                    {
                        ChartParent.EditTimer(DragSignalData.LinkSrcData, DragSignalData.StartTime, currentTime - DragSignalData.StartTime);
                    }

                    HideSignalPreview();
                }


                ButtonDownPos = null;
                IsDragSignal = false;
                DragSignalData = null;
                DragSignalDistance = 0;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void StartAutoScrollThread(AutoScrollDirections in_ScrollDirection, UnitList.ScrollMovements in_ScrollMovement)
        {

            // Always stores the new step size, which the running thread reads on each tick. A
            // thread already scrolling in the same direction is kept, so its initial delay does
            // not restart. A different direction aborts it and starts a new background thread,
            // whose direction is set before Start so its first tick uses it.
            try
            {
                AutoScrollMovement = in_ScrollMovement;

                if (AutoScrollThread != null)
                {
                    if (AutoScrollDirection == in_ScrollDirection) { return; }

                    AutoScrollThread.Abort();
                    AutoScrollThread = null;
                }

                AutoScrollThread = new Thread(AutoScrollThreadProc);
                AutoScrollThread.IsBackground = true;
                AutoScrollDirection = in_ScrollDirection;
                AutoScrollThread.Start();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void AutoScrollThreadProc()
        {
            // Waits 500 ms before the first scroll, then scrolls roughly every 100 ms.
            // Dispatcher.Invoke runs AutoScrollExec on the UI thread and blocks until it finishes,
            // since WPF elements are only touched there. The loop has no exit of its own; it ends
            // when MouseMove, MouseLeftButtonUp or StartAutoScrollThread aborts the thread.
            try
            {
                Thread.Sleep(500);

                while (true)
                {
                    this.Dispatcher.Invoke(new Action(AutoScrollExec));

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void AutoScrollExec()
        {
            // Scrolls one step in the stored direction, then refreshes the preview, because the
            // same cursor position now maps to a different time.
            try
            {
                if (AutoScrollDirection == AutoScrollDirections.Left)
                {
                    ChartParent.ScrollTime_Left(AutoScrollMovement);
                }
                else
                {
                    ChartParent.ScrollTime_Right(AutoScrollMovement);
                }

                UpdateDragPreview();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion

        private CSignalData GetSignalDataBySignalHitTest(Polyline in_polyline)
        {
            CSignalData signalData = null;

            // Maps a hit-test line at pool index k to ViewSignalData[k + 1], skipping the leading
            // boundary entry. An index that would reach the trailing boundary or beyond, or -1 for
            // an unknown line, gives null.
            int index = SignalHitTestList.IndexOf(in_polyline);

            if (index >= 0 && ViewSignalData.Count - 2 >= index + 1)
            {
                signalData = ViewSignalData[index + 1];
            }

            return signalData;
        }

        private void SignalHitTest_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CSignalPolylineInfo signalInfo = null;

            CSignalData signalData = null;

            // Makes sure the clicked signal is selected, asking the parent only when its line is
            // not already selected. It then remembers the signal as ContextMenuParent for the menu
            // items and opens the context menu.
            try
            {
                // パラメータがPolyline以外の場合、無処理
                if ((e.Source as Polyline) == null) { return; }

                // パラメータに対応したSignalHitTestを取得
                signalInfo = GetSignalInfoBySignalHitTest(e.Source as Polyline);

                // 取得失敗時、無処理
                if (signalInfo == null) { return; }

                // パラメータに対応したシグナルを取得
                signalData = GetSignalDataBySignalHitTest(e.Source as Polyline);

                // 取得失敗時、無処理
                if (signalData == null) { return; }

                // 選択されていない場合
                if (!signalInfo.IsSelected)
                {
                    // 選択シグナルを選択
                    ChartParent.SelectSignal(signalData.StartTime);
                }

                ContextMenuParent = signalData;

                uiSignalHitTestContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_EditSignal_Click(object sender, RoutedEventArgs e)
        {
            int index = -1;

            // Menu actions work on ContextMenuParent and first check that it is still in
            // ViewSignalData, since the chart can be rebuilt while the menu is open. This item
            // accepts any index found, while the comment, link and delete items also reject the
            // boundary entries.
            try
            {
                if (ContextMenuParent == null) { return; }

                index = ViewSignalData.IndexOf(ContextMenuParent);
                if (index < 0) { return; }

                ChartParent.EditSignal(ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_EditComment_Click(object sender, RoutedEventArgs e)
        {
            int index = -1;

            try
            {
                if (ContextMenuParent == null) { return; }

                index = ViewSignalData.IndexOf(ContextMenuParent);
                // Index 0 and the last index are the boundary signals outside the view, so they
                // are rejected here.
                if (index <= 0 || index >= ViewSignalData.Count - 1) { return; }

                ChartParent.EditSignalComment(ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_CreateLink_Click(object sender, RoutedEventArgs e)
        {
            int index = -1;

            try
            {
                if (ContextMenuParent == null) { return; }

                index = ViewSignalData.IndexOf(ContextMenuParent);
                // The same check as the other menu items: the remembered signal must still be one
                // of the visible, non-boundary entries.
                if (index <= 0 || index >= ViewSignalData.Count - 1) { return; }

                ChartParent.StartCreateLink(ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_DeleteSignal_Click(object sender, RoutedEventArgs e)
        {
            int index = -1;

            try
            {
                if (ContextMenuParent == null) { return; }

                index = ViewSignalData.IndexOf(ContextMenuParent);
                // The same bounds check applies before asking the parent to remove the remembered
                // signal.
                if (index <= 0 || index >= ViewSignalData.Count - 1) { return; }

                ChartParent.RemoveSignal(ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #region IPreview
        public Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            Point polyline;
            polyline = new Point();

            CDriveDataBase driveData;
            decimal driveTime = 0m;

            bool IsswitchFlgData = false;

            // Gives the position of a drive's start or end on the waveform, in this control's
            // coordinates. X comes from the time conversion, and y is the top margin of
            // uiChartArea plus either 0 or ChartHeight. A drive at an even index of DriveDataList
            // puts its start at the bottom and its end at the top; an odd index swaps them.
            // Example: index 2 with EndTime gives y = Margin.Top. An unknown start time reports
            // MAWErrorCode.PARAM_ERR.
            try
            {
                // 移動させるドライブを取得
                driveData = CDriveDataBase.GetDriveData(DriveDataList, in_dcStartTime);
                if (driveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                switch (in_DriveTimeType)
                {
                    case DriveTimeTypes.StartTime:
                        driveTime = driveData.StartTime;
                        break;
                    case DriveTimeTypes.EndTime:
                        driveTime = driveData.EndTime;
                        break;
                    default:
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                        break;
                }

                // 時間から位置を計算
                polyline.X = CCommon.TimeToXPositionOnChart(ChartCfgInfo, driveTime);

                IsswitchFlgData = (DriveDataList.IndexOf(driveData) % 2 == 0) ? false : true;

                if (in_DriveTimeType == DriveTimeTypes.EndTime)
                {
                    IsswitchFlgData = !IsswitchFlgData;
                }

                if (!IsswitchFlgData)
                {
                    polyline.Y = uiChartArea.Margin.Top + ChartHeight;
                }
                else
                {
                    polyline.Y = uiChartArea.Margin.Top;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return polyline;
        }

        private void SetSignalPolylinePoints(CSignalPolylineInfo in_PolylineInfo, CSignalData in_SignalData)
        {
            Polyline polyline = null;

            List<Point> Points = new List<Point>();

            // Draws a full-height vertical line at the signal's x with a clip rectangle running
            // from x = -100 to the x of Chart_Time_Max, which is replaced by ChartWidth + 100 when
            // it lies beyond the width. Example: ChartWidth 800 with the maximum at x = 2000 gives
            // a clip from -100 to 900, and a maximum at x = 500 ends the clip at 500. The points
            // and the rectangle go to CCommon.SetPolylinePointsWithClips.
            try
            {
                polyline = in_PolylineInfo.Polyline;

                double Xpos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, in_SignalData.StartTime);
                Points.Add(new Point(Xpos, 0.0));
                Points.Add(new Point(Xpos, ChartHeight));

                Rect ClipRect;
                double clipRight = CCommon.TimeToXPositionOnChart(ChartCfgInfo, CCommonDef.Chart_Time_Max);
                if (clipRight > ChartWidth) { clipRight = ChartWidth + 100; }
                ClipRect = new Rect(-100, 0.0, clipRight + 100, ChartHeight);

                CCommon.SetPolylinePointsWithClips(polyline, Points, ClipRect);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        public void ShowSignalPreview(CSignalData in_SignalData, bool in_bBold, bool in_bBoldIsSelect = false)
        {
            Polyline polyline = null;

            CSignalPolylineInfo signalInfo = null;

            try
            {
                // Replaces any existing preview with a new line on uiSignalArea, kept in
                // TempSignalPolylineInfo until HideSignalPreview runs. in_bBold maps to
                // IsSelected, so a bold preview takes the select color with the bold thickness.
                HideSignalPreview();

                polyline = new Polyline();
                polyline.Points.Add(new Point());
                polyline.Points.Add(new Point());
                polyline.StrokeStartLineCap = PenLineCap.Round;
                polyline.StrokeEndLineCap = PenLineCap.Round;

                signalInfo = new CSignalPolylineInfo(polyline);
                signalInfo.NormalColor = Signal_NormalColor;
                signalInfo.MouseOverColor = Signal_MouseOverColor;
                if (in_bBoldIsSelect == false)
                {
                    signalInfo.SelectColor = Colors.Red;
                }
                else
                {
                    signalInfo.SelectColor = Signal_SelectColor;
                }
                signalInfo.SelectColor = Colors.Red;
                signalInfo.NormalThickness = Signal_NormalThickness;
                signalInfo.BoldThickness = Signal_BoldThickness;

                signalInfo.IsSelected = in_bBold;

                uiSignalArea.Children.Add(polyline);

                TempSignalPolylineInfo = signalInfo;

                SetSignalPolylinePoints(signalInfo, in_SignalData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        public void HideSignalPreview()
        {
            try
            {
                // Removes the preview line if one exists; with no preview this does nothing, which
                // lets ShowSignalPreview call it unconditionally.
                if (TempSignalPolylineInfo == null) { return; }

                uiSignalArea.Children.Remove(TempSignalPolylineInfo.Polyline);
                TempSignalPolylineInfo.Polyline = null;
                TempSignalPolylineInfo = null;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        public void UpdateSignalPreview(CSignalData in_SignalData, bool in_bBold)
        {
            try
            {
                // Does nothing when no preview is shown. Otherwise, removing and re-adding the
                // line moves it to the end of uiSignalArea's children, so it draws above the other
                // lines in that panel.
                if (TempSignalPolylineInfo == null) { return; }

                uiSignalArea.Children.Remove(TempSignalPolylineInfo.Polyline);
                uiSignalArea.Children.Add(TempSignalPolylineInfo.Polyline);

                TempSignalPolylineInfo.IsSelected = in_bBold;

                SetSignalPolylinePoints(TempSignalPolylineInfo, in_SignalData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

        #region Assist

        // アシストの更新
        private void UpdateAssist()
        {
            bool bViewAssist = true;     //アシストを表示するか


            try
            {

                // 無効状態またはシグナルがある場合はアシストを表示しない
                if (!this.IsEnabled || DriveDataList.Count > 0)
                {
                    bViewAssist = false;
                }

                // アシスト更新
                if (bViewAssist)
                {
                    uiAssistArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    uiAssistArrow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion

        public double GetCenterLineYPosition(decimal in_dcTime)
        {
            double pos = 0;

            CDriveDataBase driveData = null;

            bool IsswitchFlgData = false;

            // Gives the y of the waveform level in effect at a time, in this control's
            // coordinates. It uses the parity of the index of the drive data returned by
            // CDriveDataBase.GetJustBeforDriveData, or DefaultSignal when that returns null. An
            // even index gives the bottom edge, Margin.Top + ChartHeight, and an odd index gives
            // the top edge, Margin.Top.
            try
            {
                // ドライブデータを取得
                driveData = CDriveDataBase.GetJustBeforDriveData(DriveDataList, in_dcTime, true);

                if (driveData != null)
                {
                    IsswitchFlgData = (DriveDataList.IndexOf(driveData) % 2 == 0) ? false : true;
                }
                else
                {
                    IsswitchFlgData = DefaultSignal;
                }

                if (!IsswitchFlgData)
                {
                    pos = uiChartArea.Margin.Top + ChartHeight;
                }
                else
                {
                    pos = uiChartArea.Margin.Top;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return pos;
        }
    }
}
