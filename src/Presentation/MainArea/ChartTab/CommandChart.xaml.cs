/*
 * Draws a chart of motion commands on a shared time axis and turns mouse actions on that chart
 * into requests to a host object. The host implements ICommandChartParent and supplies the data,
 * the scale, the view window and the edit operations. UpdateChart gets the commands whose times
 * fall in the visible window and rebuilds every visual layer from that list: the center line, one
 * speed trapezoid per command, the transparent hit-test shapes, the gap segments of the center
 * line and the position curve. Clicks, double-clicks, right-clicks and drags on the hit-test
 * shapes are sent back to the host, keyed by command start time. While a command is dragged near
 * either edge, a background thread scrolls the view on a timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using MAWorks.Resources;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Function;
using MAWorks.Data;

using System.Windows.Shapes;
using System.Threading;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// CommandChart.xaml の相互作用ロジック
    /// </summary>
    public partial class CommandChart : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Host that supplies all chart data and receives every edit request. It must be set before
        /// UpdateChart draws anything. While it is null, UpdateChart only clears the chart, and
        /// every proxy property below throws an MAException with code NG.
        /// </summary>
        public ICommandChartParent ChartParent = null;



        //  波形として表示しているコマンドデータ
        List<CCommandData> ViewCommandData = null;

        //  中央線（Polyline）の情報
        CCommandPolylineInfo CenterLineInfo = null;

        //  ヒットテスト（移動、クリック等）の中央線（Polyline）
        List<Polyline> CenterLineHitTestList = null;


        //  コマンド（移動開始から移動終了まで）のポリライン情報
        List<CCommandPolylineInfo> CommandInfoList = null;

        //  各コマンドのヒットテスト（Polyline）情報
        List<CCommandHitTestInfo> CommandHitTestList = null;


        //  コンテキストメニュー
        CCommandData ContextMenuParent = null;


        ///////////////////////////////////////////////////////////////////////////
        //  コマンドのプレビュー表示用
        CCommandPolylineInfo TempCommandPolylineInfo = null;

        //  ドラッグだったかどうか
        Point? ButtonDownPos = null;
        /// <summary>
        /// Command picked up by the last left button press on a hit-test shape. Drag preview and
        /// drop read their duration, start time and link source from it.
        /// </summary>
        CCommandData DragCommandData = null;
        /// <summary>
        /// Becomes true only after the pointer has moved at least 3 pixels horizontally from
        /// ButtonDownPos. Until then a press followed by a release is treated as a plain click.
        /// </summary>
        bool IsDragCommand = false;
        /// <summary>
        /// Horizontal offset in pixels from the dragged command's start point to the pointer when
        /// the drag began. Subtracting it from later pointer x values keeps the part of the
        /// trapezoid that was grabbed under the cursor.
        /// </summary>
        double DragCommandDistance = 0;

        //  オートスクロール用
        enum AutoScrollDirections
        {
            Left,
            Right,
        }
        /// <summary>
        /// Background thread that drives auto scroll during a drag. It is null whenever no
        /// scrolling is active, and it is created and aborted only from mouse handlers on the UI
        /// thread.
        /// </summary>
        Thread AutoScrollThread = null;
        /// <summary>
        /// Read by AutoScrollExec on each tick. StartAutoScrollThread writes it only when it starts
        /// a new thread.
        /// </summary>
        AutoScrollDirections AutoScrollDirection = AutoScrollDirections.Left;
        /// <summary>
        /// Written on every StartAutoScrollThread call, even when the running thread is kept. A
        /// running thread therefore switches between small and large steps on its next tick without
        /// restarting.
        /// </summary>
        UnitList.ScrollMovements AutoScrollMovement = UnitList.ScrollMovements.Small;



        ///////////////////////////////////////////////////////////////////////////
        //  中央線のラインの色
        static readonly Color CenterLine_NormalColor = Color.FromRgb(128, 128, 128);
        /// <summary>
        /// Colour used for the center line while the pointer is over any of its gap segments. The
        /// constructor also uses it as the center line's select colour.
        /// </summary>
        static readonly Color CenterLine_MouseOverColor = Color.FromRgb(255, 180, 100);
        /// <summary>
        /// Position curve colour. It never changes, because uiPositionLine is styled once in the
        /// constructor.
        /// </summary>
        static readonly Color PositionLine_NormalColor = Colors.Black;

        //  中央線のラインの太さ
        static readonly double CenterLine_NormalThickness = 1;
        /// <summary>
        /// Width of the center line while it is hovered. Normal width is 1, so hovering makes the
        /// line visibly thicker.
        /// </summary>
        static readonly double CenterLine_BoldThickness = 3;
        static readonly double PositionLine_NormalThickness = 1;



        //  中央線HitTestPolylineのライン太さ
        static readonly double HitTest_Thickness = 10;



        //  通常状態のコマンドのラインの色
        static readonly Color Command_NormalColor = Color.FromRgb(82, 111, 99);
        /// <summary>
        /// Colour of a command under the pointer. Selection takes priority over it in
        /// CCommandPolylineInfo.UpdatePolylineColor.
        /// </summary>
        static readonly Color Command_MouseOverColor = Color.FromRgb(255, 180, 100);
        /// <summary>
        /// Colour of the one command matching the host's SelectDriveStartTime.
        /// </summary>
        static readonly Color Command_SelectColor = Color.FromRgb(255, 126, 0);

        //  コマンドのラインの太さ
        static readonly double Command_NormalThickness = 3;
        /// <summary>
        /// Same value as Command_NormalThickness, so commands show hover and selection by colour
        /// only, not by width.
        /// </summary>
        static readonly double Command_BoldThickness = 3;

        //  位置の最大最小を超える領域の色
        static readonly Color PositionMaxMinBelt_NormalColor = Color.FromArgb(25, 0, 0, 0);
        /// <summary>
        /// Belt fill used when the recorded position range goes past the stroke limit on that side.
        /// The alpha of 128 makes it far more opaque than the normal belt, which has alpha 25.
        /// </summary>
        static readonly Color PositionMaxMinBelt_WarningColor = Color.FromArgb(128, 255, 0, 0);

        //  チャート領域のマージン
        static readonly double Position_ChartAreaMargin = 0;
        /// <summary>
        /// Vertical inset for command polylines. Command shapes get this as a top margin and use
        /// CommandChartHeight, which is ChartHeight minus twice this value, so the 3 px stroke at
        /// the extreme speeds stays inside the area.
        /// </summary>
        static readonly double Command_ChartAreaMargin = 3;








        #region プロパティ

        //  位置表示チャート領域の高さ
        double PositionChartHeight
        {
            // With Position_ChartAreaMargin at 0 this equals ChartHeight, so the position curve
            // uses the full height.
            get
            {
                return ChartHeight - Position_ChartAreaMargin * 2;
            }
        }
        //  コマンド表示チャート領域の高さ
        double CommandChartHeight
        {
            // Example: with ChartHeight 200 this gives 194. A command polyline at
            // CommandChartHeight / 2 = 97 plus its top margin of 3 lands at y 100, the same height
            // as the center line.
            get
            {
                return ChartHeight - Command_ChartAreaMargin * 2;
            }
        }

        /// <summary>
        /// Hides or shows the position curve and its limit belts together through their container.
        /// Collapsed also removes the container from layout.
        /// </summary>
        public bool IsShowPositionLine
        {
            get
            {
                return this.uiPositionLineArea.Visibility == Visibility.Visible;
            }
            set
            {
                this.uiPositionLineArea.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }










        /// <summary>
        /// The getters from here down all forward to ChartParent and throw MAException NG when it
        /// is null. Many drawing methods call them several times, so each call reads the host's
        /// current value.
        /// </summary>
        decimal StartPosition
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.StartPosition;
            }
        }
        /// <summary>
        /// Usable width inside uiChartArea: the host's chart width minus the area's left and right
        /// margins. All x coordinates on the chart are measured from this inner origin.
        /// </summary>
        double ChartWidth
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.ChartWidth - (this.uiChartArea.Margin.Left + this.uiChartArea.Margin.Right);
            }
        }
        /// <summary>
        /// Usable height inside uiChartArea: the host's height minus the area's top and bottom
        /// margins. UpdateChart skips drawing when this or ChartWidth is zero or negative.
        /// </summary>
        double ChartHeight
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.ChartHeight - (this.uiChartArea.Margin.Top + this.uiChartArea.Margin.Bottom);
            }
        }
        TimeScales TimeScale
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.TimeScale;
            }
        }
        decimal ViewScale
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.ViewScale;
            }
        }
        decimal ViewStartTime
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.ViewStartTime;
            }
        }
        uint RegisteredCommandNum
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.RegisteredCommandNum;
            }
        }
        uint MaxCommandNum
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.MaxCommandNum;
            }
        }
        decimal? SelectDriveStartTime
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.SelectDriveStartTime;
            }
        }




        decimal MaxCommandSpeed
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.MaxCommandSpeed;
            }
        }
        CommandUnits CommandUnit
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.CommandUnit;
            }
        }
        AccelerationUnits AccelerationUnit
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.AccelerationUnit;
            }
        }

        decimal PStroke
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.PStroke;
            }
        }

        decimal NStroke
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.NStroke;
            }
        }

        MinMaxInfo MinMaxPositionInfo
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.MinMaxPositionInfo;
            }
        }

        List<CDriveDataBase> DriveDataList
        {
            get
            {
                if (this.ChartParent == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return this.ChartParent.DriveDataList;
            }
        }

        /// <summary>
        /// Snapshot of time scale, view scale and view start time in a ChartConfigInfo value. Every
        /// CCommon conversion between time and x position is given this, so one conversion within a
        /// method stays consistent with the next.
        /// </summary>
        ChartConfigInfo ChartCfgInfo
        {
            get
            {
                ChartConfigInfo Ret;
                Ret.TimeScale = this.TimeScale;
                Ret.ViewScale = this.ViewScale;
                Ret.ViewStartTime = this.ViewStartTime;
                return Ret;
            }
        }
        #endregion



        /// <summary>
        /// Builds the fixed visuals only. Per-command shapes are created on demand by the Add
        /// methods during UpdateChart, so the chart shows nothing until the host is set and
        /// UpdateChart runs.
        /// </summary>
        public CommandChart()
        {
            InitializeComponent();

            // Wraps the XAML center line so that hovering any gap segment can recolour and thicken
            // the whole line through CenterLineInfo.IsMouseOver.
            this.CenterLineInfo = new CCommandPolylineInfo(this.uiCenterLine);
            this.CenterLineInfo.NormalColor = CenterLine_NormalColor;
            this.CenterLineInfo.MouseOverColor = CenterLine_MouseOverColor;
            this.CenterLineInfo.SelectColor = CenterLine_MouseOverColor;
            this.CenterLineInfo.NormalThickness = CenterLine_NormalThickness;
            this.CenterLineInfo.BoldThickness = CenterLine_BoldThickness;

            // The position line is styled once here. UpdatePositionLine only replaces its points.
            this.uiPositionLine.Stroke = new SolidColorBrush(PositionLine_NormalColor);
            this.uiPositionLine.StrokeThickness = PositionLine_NormalThickness;
            this.uiPositionLine.Margin = new Thickness(0, Position_ChartAreaMargin, 0, 0);


            // The three lists start empty and are grown and shrunk by UpdateChart to match the
            // number of visible commands.
            this.CenterLineHitTestList = new List<Polyline>();
            this.CommandInfoList = new List<CCommandPolylineInfo>();
            this.CommandHitTestList = new List<CCommandHitTestInfo>();
            this.ContextMenuParent = null;

            this.TempCommandPolylineInfo = null;
        }



        #region グラフ描画関連の関数
        /// <summary>
        /// Clears every per-command visual and forgets the visible data. After this, methods that
        /// index ViewCommandData need a new UpdateChart before they can run.
        /// </summary>
        public void InitChart()
        {
            try
            {
                this.uiChartArea.Visibility = Visibility.Hidden;

                // Each Remove call takes the first entry and also detaches its element from the
                // visual tree and, for hit tests, its event handlers. Looping until the count is
                // zero therefore empties both the list and the canvas.
                while (this.CenterLineHitTestList.Count > 0)
                {
                    this.RemoveCenterLineHitTest();
                }
                while (this.CommandInfoList.Count > 0)
                {
                    this.RemoveCommandInfo();
                }
                while (this.CommandHitTestList.Count > 0)
                {
                    this.RemoveCommandHitTest();
                }

                this.ViewCommandData = null;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }


        /// <summary>
        /// Refreshes the whole chart from the host's current data and view window. The update calls
        /// must run in this order: UpdateCenterLine sets the end points used by
        /// UpdateCenterLineHitTest and UpdatePositionLine, and UpdateCommands fills CommandPoints,
        /// which the hit-test methods read.
        /// </summary>
        public void UpdateChart()
        {
            decimal EndTime = 0;
            try
            {
                // Without a host the chart is emptied rather than left stale.
                if (ChartParent == null)
                {
                    this.InitChart();
                    return;
                }
                // When the size is zero or the data list is missing, the method returns and leaves
                // whatever was drawn before.
                if (ChartHeight <= 0 || ChartWidth <= 0)
                {
                    return;
                }
                if (DriveDataList == null)
                {
                    return;
                }

                // The time at the right edge of the chart. Together with ViewStartTime it bounds
                // which drive entries count as visible.
                EndTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, ChartWidth);
                // Passes the full list and the visible window to CDriveDataBase. ConvertList then
                // turns the result into the command list that all per-command lists are indexed
                // by.
                List<CDriveDataBase> ViewDriveData = CDriveDataBase.GetDriveDataWithinTime(DriveDataList, ViewStartTime, EndTime);
                ViewCommandData = CCommandData.ConvertList(ViewDriveData);

                this.uiChartArea.Visibility = Visibility.Visible;

                // Draws the center line first, because its end points are read later as the outer
                // ends of the first and last gap segments and of the position belts.
                this.UpdateCenterLine();
                this.UpdateCommands();
                this.UpdateCommandHitTest();
                this.UpdateCenterLineHitTest();
                this.UpdatePositionLine();
                this.UpdateSelectStatus();
                this.UpdateAssist();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }


        /// <summary>
        /// Keeps the center line horizontal at mid height and runs it 10 px past both edges, so its
        /// round-ended hit segments and the belts reach beyond the visible area.
        /// </summary>
        public void UpdateCenterLine()
        {
            try
            {
                // Writes into existing Points entries, so the XAML polyline must already hold at
                // least two points.
                this.uiCenterLine.Points[0] = new Point(-10, ChartHeight / 2);
                this.uiCenterLine.Points[1] = new Point(ChartWidth + 10, ChartHeight / 2);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Makes CommandInfoList exactly as long as ViewCommandData and lays each command's
        /// trapezoid into the polyline at the same index. That shared index is what later lookups
        /// between data, shapes and hit tests depend on.
        /// </summary>
        void UpdateCommands()
        {
            try
            {
                //  必要最低限だけ表示要素の数を合わせる
                while (this.CommandInfoList.Count < this.ViewCommandData.Count)
                {
                    // Adds or removes only the difference, so existing polylines are reused. Which
                    // ones are removed does not matter, because every remaining one is
                    // repositioned in the loop below.
                    this.AddCommandInfo();
                }
                while (this.CommandInfoList.Count > this.ViewCommandData.Count)
                {
                    this.RemoveCommandInfo();
                }

                // GetCommandInfoByCommandData finds the polyline by the command's index in
                // ViewCommandData. After the resizing above it cannot run past the end, so null
                // here means the data object could not be found.
                for (int i = 0; i < this.ViewCommandData.Count; i++)
                {
                    CCommandData CommandData = null;
                    CCommandPolylineInfo PolylineInfo = null;

                    CommandData = this.ViewCommandData[i];
                    PolylineInfo = this.GetCommandInfoByCommandData(CommandData);
                    if (PolylineInfo == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    }

                    this.SetCommandPolylinePoints(PolylineInfo, CommandData);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Builds the four-point trapezoid for one command: start on the center line, acceleration
        /// end at speed height, deceleration start at the same height, end on the center line. The
        /// unclipped points are kept in CommandPoints, and the drawn polyline is clipped.
        /// </summary>
        void SetCommandPolylinePoints(CCommandPolylineInfo in_PolylineInfo, CCommandData in_CommandData)
        {
            Polyline Polyline = null;
            List<Point> Points = new List<Point>();
            try
            {
                Polyline = in_PolylineInfo.Polyline;

                double XPos;
                double YPos;
                Rect PolylineClip;

                //  最大速度を決める
                decimal MaxSpeed = this.MaxCommandSpeed;
                // The vertical scale uses the host's maximum command speed, widened to this
                // command's own speed if that is higher, so the plateau never rises above the top.
                // The scale must be non-zero for the division below.
                if (MaxSpeed < in_CommandData.CorrectionSpeed)
                {
                    MaxSpeed = in_CommandData.CorrectionSpeed;
                }

                // Start and end points sit at CommandChartHeight / 2, the zero-speed level. The
                // polyline's top margin lines this up with the center line.
                XPos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, in_CommandData.StartTime);
                Points.Add(new Point(XPos, this.CommandChartHeight / 2));


                XPos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, in_CommandData.AccEndTime);
                // Distance from the top in proportion to how far the speed is below the scale.
                // Example: scale 100, speed 50, height 194 gives (100 - 50) / 200 × 194 = 48.5, a
                // quarter of the way down. A speed of 100 gives 0, the top edge.
                YPos = (double)(((MaxSpeed - in_CommandData.CorrectionSpeed) / (MaxSpeed * 2)) * (decimal)this.CommandChartHeight);
                // Negative moves mirror the plateau below the center: 48.5 becomes 194 - 48.5 =
                // 145.5. The speed value is the same for both directions, and only Movement's sign
                // picks the side.
                if (in_CommandData.Movement < 0)
                {
                    YPos = this.CommandChartHeight - YPos;
                }
                Points.Add(new Point(XPos, YPos));


                // The plateau keeps the Y from the acceleration end, so it is level.
                XPos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, in_CommandData.DecStartTime);
                Points.Add(new Point(XPos, YPos));


                XPos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, in_CommandData.EndTime);
                Points.Add(new Point(XPos, this.CommandChartHeight / 2));

                // Unclipped coordinates that UpdateCommandHitTest, UpdateCenterLineHitTest and the
                // gap segments read by index 0 to 3.
                in_PolylineInfo.CommandPoints = Points.ToArray();


                //  チャート時間の最大値の位置を描画範囲の右端にする
                //  （チャート幅を超える場合はチャート幅の少し外側までにする）
                XPos = CCommon.TimeToXPositionOnChart(ChartCfgInfo, CCommonDef.Chart_Time_Max);
                // If the chart's maximum time is on screen, the clip ends at that time so nothing
                // is drawn past it. Otherwise the clip ends 100 px beyond the right edge.
                if (XPos > ChartWidth)
                {
                    XPos = ChartWidth + 100;
                }


                // The rectangle starts at x -100 and has width XPos + 100, so its right edge is
                // exactly XPos. Vertically it runs from 103 px above the area to 103 px below
                // ChartHeight, which leaves the round caps room.
                PolylineClip = new Rect(-100, -Command_ChartAreaMargin - 100, XPos + 100, ChartHeight + (Command_ChartAreaMargin + 100) * 2);
                CCommon.SetPolylinePointsWithClips(Polyline, Points, PolylineClip);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Creates one command polyline with the command colours and appends it to both the canvas
        /// and CommandInfoList. The two stay in step, and RemoveCommandInfo takes them away
        /// together.
        /// </summary>
        void AddCommandInfo()
        {
            Polyline Polyline = null;
            CCommandPolylineInfo PolylineInfo = null;
            try
            {
                Polyline = new Polyline();

                Polyline.StrokeStartLineCap = PenLineCap.Round;
                Polyline.StrokeEndLineCap = PenLineCap.Round;
                // This top margin shifts the polyline down by Command_ChartAreaMargin. Its local
                // coordinates then run over CommandChartHeight inside the full chart height.
                Polyline.Margin = new Thickness(0, Command_ChartAreaMargin, 0, 0);

                PolylineInfo = new CCommandPolylineInfo(Polyline);
                PolylineInfo.NormalColor = Command_NormalColor;
                PolylineInfo.MouseOverColor = Command_MouseOverColor;
                PolylineInfo.SelectColor = Command_SelectColor;
                PolylineInfo.NormalThickness = Command_NormalThickness;
                PolylineInfo.BoldThickness = Command_BoldThickness;

                this.uiCommandArea.Children.Add(Polyline);
                this.CommandInfoList.Add(PolylineInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Does nothing when the list is empty, so the InitChart loops and the count-matching loops
        /// can call it freely.
        /// </summary>
        void RemoveCommandInfo()
        {
            CCommandPolylineInfo PolylineInfo = null;
            try
            {
                if (this.CommandInfoList.Count <= 0)
                {
                    return;
                }

                // Always removes the first entry. That is fine because the update methods
                // reposition every remaining polyline by index afterwards.
                PolylineInfo = this.CommandInfoList[0];
                this.uiCommandArea.Children.Remove(PolylineInfo.Polyline);

                // Drops the shape reference so the info object no longer points to an element
                // outside the tree.
                PolylineInfo.Polyline = null;
                this.CommandInfoList.Remove(PolylineInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Gives each visible command a transparent hit-test group whose shapes follow its
        /// trapezoid, built from the CommandPoints set by UpdateCommands. It must therefore run
        /// after UpdateCommands. It also refreshes the tooltips from the current data.
        /// </summary>
        void UpdateCommandHitTest()
        {
            try
            {
                //  数合わせをする
                while (this.CommandHitTestList.Count < this.ViewCommandData.Count)
                {
                    this.AddCommandHitTest();
                }
                while (this.CommandHitTestList.Count > this.ViewCommandData.Count)
                {
                    this.RemoveCommandHitTest();
                }

                for (int i = 0; i < this.ViewCommandData.Count; i++)
                {
                    CCommandData CommandData = null;
                    CCommandPolylineInfo PolylineInfo = null;
                    CCommandHitTestInfo HitTestInfo = null;

                    List<Point> Points = new List<Point>();
                    Rect PolylineClip;

                    // Both lookups use the command's index in ViewCommandData. The lists were just
                    // resized to that count, so a null result can only come from a data object
                    // that is not in the list.
                    CommandData = this.ViewCommandData[i];
                    PolylineInfo = this.GetCommandInfoByCommandData(CommandData);
                    if (PolylineInfo == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    }
                    HitTestInfo = this.GetCommandHitTestInfoByCommandData(CommandData);
                    if (HitTestInfo == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    }

                    //  描画範囲計算
                    PolylineClip = new Rect(-100, 0, ChartWidth + 200, this.CommandChartHeight);

                    //  最初の垂直線
                    Points.Clear();
                    // Both points are the command's start, so this segment has zero length and
                    // marks the start instant rather than a span.
                    Points.Add(PolylineInfo.CommandPoints[0]);
                    Points.Add(PolylineInfo.CommandPoints[0]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.StartPolyline, Points, PolylineClip);

                    //  指令速度の水平線
                    Points.Clear();
                    Points.Add(PolylineInfo.CommandPoints[1]);
                    Points.Add(PolylineInfo.CommandPoints[2]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.CommandSpeedPolyline, Points, PolylineClip);

                    //  移動時間の水平線
                    Points.Clear();
                    // Joins start and end directly along the zero-speed level, covering the whole
                    // span of the move on the center line.
                    Points.Add(PolylineInfo.CommandPoints[0]);
                    Points.Add(PolylineInfo.CommandPoints[3]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.MovingPolyline, Points, PolylineClip);

                    //  終端の垂直線
                    Points.Clear();
                    Points.Add(PolylineInfo.CommandPoints[3]);
                    Points.Add(PolylineInfo.CommandPoints[3]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.EndPolyline, Points, PolylineClip);


                    //  加速度の斜めの線
                    Points.Clear();
                    Points.Add(PolylineInfo.CommandPoints[0]);
                    Points.Add(PolylineInfo.CommandPoints[1]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.AccelerationPolyline, Points, PolylineClip);

                    //  減速度の斜めの線
                    Points.Clear();
                    Points.Add(PolylineInfo.CommandPoints[2]);
                    Points.Add(PolylineInfo.CommandPoints[3]);
                    CCommon.SetPolylinePointsWithClips(HitTestInfo.DecelerationPolyline, Points, PolylineClip);


                    //  移動コマンド
                    Points.Clear();
                    // The polygon is filled with a transparent brush, so the whole interior of the
                    // trapezoid takes clicks, not just its edges.
                    Points.Add(PolylineInfo.CommandPoints[0]);
                    Points.Add(PolylineInfo.CommandPoints[1]);
                    Points.Add(PolylineInfo.CommandPoints[2]);
                    Points.Add(PolylineInfo.CommandPoints[3]);
                    CCommon.SetPolygonPointsWithClips(HitTestInfo.MovementPolygon, Points, PolylineClip);

                    //  ツールチップ設定
                    this.UpdateCommandTooltip(HitTestInfo, CommandData);

                    // Shows the group, since this makes it visible after its points are set.
                    HitTestInfo.ParentCanvas.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Sets a tooltip on each hit-test line. Each text is a common header built from the
        /// command's comment title, followed by one value formatted from a resource string. Times
        /// use 2 decimals, speeds and accelerations use 3.
        /// </summary>
        public void UpdateCommandTooltip(CCommandHitTestInfo in_CommandHitTestInfo, CCommandData in_CommandData)
        {
            try
            {
                string CommonString;
                string TooltipString;

                // The header is formatted once and reused as the prefix for every line's tooltip.
                CommonString = YeResource.GetString("WCHART_SG_CMT_CMD");
                CommonString = string.Format(CommonString, in_CommandData.CommentTitle);

                //  StartPolyline
                TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_POS_STARTTIME"), CCommon.DecimalToString(in_CommandData.StartTime, 2));
                in_CommandHitTestInfo.StartPolyline.ToolTip = TooltipString;

                //  CommandSpeedPolyline
                TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_SPEED"), CCommon.DecimalToString(in_CommandData.SpeedReference, 3), string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(CommandUnit)));
                in_CommandHitTestInfo.CommandSpeedPolyline.ToolTip = TooltipString;

                //  MovingPolyline
                TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_POS_TIME"), CCommon.DecimalToString(in_CommandData.DriveTime, 2));
                in_CommandHitTestInfo.MovingPolyline.ToolTip = TooltipString;

                //  EndPolyline
                TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_POS_ENDTIME"), CCommon.DecimalToString(in_CommandData.EndTime, 2));
                in_CommandHitTestInfo.EndPolyline.ToolTip = TooltipString;


                //  AccelerationPolyline
                //  DecelerationPolyline
                switch (this.AccelerationUnit)
                {
                    //  加減速時間がsec単位で設定されているとき
                    case AccelerationUnits.sec:
                        // Which acceleration texts are shown depends on the host's unit: times for
                        // sec, rates in units per second squared for the other case. For any other
                        // unit value both slope tooltips keep their previous text.
                        TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_ACCTIME"), CCommon.DecimalToString(in_CommandData.AccelerationTime, 2));
                        in_CommandHitTestInfo.AccelerationPolyline.ToolTip = TooltipString;
                        TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_DCCTIME"), CCommon.DecimalToString(in_CommandData.DecelerationTime, 2));
                        in_CommandHitTestInfo.DecelerationPolyline.ToolTip = TooltipString;
                        break;

                    //  加減速度がユーザ単位で設定されているとき
                    case AccelerationUnits.CommandUnit_per_secX2:
                        TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_ACC"), CCommon.DecimalToString(in_CommandData.Acceleration, 3), string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(CommandUnit)));
                        in_CommandHitTestInfo.AccelerationPolyline.ToolTip = TooltipString;
                        TooltipString = CommonString + string.Format(YeResource.GetString("WCHART_SG_DCC"), CCommon.DecimalToString(in_CommandData.Deceleration, 3), string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(CommandUnit)));
                        in_CommandHitTestInfo.DecelerationPolyline.ToolTip = TooltipString;
                        break;
                }


                //  MovementPolygonにはツールチップを設定しない
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Creates one hit-test group, wires the four mouse handlers to its parent canvas, and
        /// appends it to the canvas area and to CommandHitTestList in step. The handlers get the
        /// canvas as sender and find the command by its position in the list.
        /// </summary>
        void AddCommandHitTest()
        {
            CCommandHitTestInfo HitTestInfo = null;
            try
            {
                HitTestInfo = new CCommandHitTestInfo();
                HitTestInfo.ParentCanvas.MouseEnter += this.CommandHitTest_MouseEnter;
                HitTestInfo.ParentCanvas.MouseLeave += this.CommandHitTest_MouseLeave;
                HitTestInfo.ParentCanvas.MouseLeftButtonDown += this.CommandHitTest_MouseLeftButtonDown;
                HitTestInfo.ParentCanvas.MouseRightButtonDown += this.CommandHitTest_MouseRightButtonDown;

                // Each group is its own canvas, so MouseEnter and MouseLeave fire once per command
                // and not for each inner shape.
                this.uiCommandHitTestsArea.Children.Add(HitTestInfo.ParentCanvas);
                this.CommandHitTestList.Add(HitTestInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Unhooks the handlers before removing the canvas, so a removed group can no longer reach
        /// the chart. Like RemoveCommandInfo it takes the first entry and does nothing when the
        /// list is empty.
        /// </summary>
        void RemoveCommandHitTest()
        {
            CCommandHitTestInfo HitTestInfo = null;
            try
            {
                if (this.CommandHitTestList.Count <= 0)
                {
                    return;
                }

                HitTestInfo = this.CommandHitTestList[0];
                // Handlers are removed one for one with those added in AddCommandHitTest.
                HitTestInfo.ParentCanvas.MouseEnter -= this.CommandHitTest_MouseEnter;
                HitTestInfo.ParentCanvas.MouseLeave -= this.CommandHitTest_MouseLeave;
                HitTestInfo.ParentCanvas.MouseLeftButtonDown -= this.CommandHitTest_MouseLeftButtonDown;
                HitTestInfo.ParentCanvas.MouseRightButtonDown -= this.CommandHitTest_MouseRightButtonDown;

                this.uiCommandHitTestsArea.Children.Remove(HitTestInfo.ParentCanvas);
                this.CommandHitTestList.Remove(HitTestInfo);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }


        /// <summary>
        /// Splits the center line into clickable gap segments between commands: one before the
        /// first command, one between each pair, and one after the last. That gives one more
        /// segment than there are commands. Example: two commands give three segments, from the
        /// left end to the start of command 0, from the end of command 0 to the start of command 1,
        /// and from the end of command 1 to the right end.
        /// </summary>
        void UpdateCenterLineHitTest()
        {
            try
            {
                //  数合わせをする
                while (this.CenterLineHitTestList.Count < this.ViewCommandData.Count + 1)
                {
                    this.AddCenterLineHitTest();
                }
                while (this.CenterLineHitTestList.Count > this.ViewCommandData.Count + 1)
                {
                    this.RemoveCenterLineHitTest();
                }

                // Loops over CommandInfoList, which UpdateChart has just made the same length as
                // ViewCommandData. That keeps this count equal to the number of segments.
                for (int i = 0; i < this.CommandInfoList.Count + 1; i++)
                {
                    Point MinPoint;
                    Point MaxPoint;
                    // The first segment starts at the center line's left end, 10 px outside the
                    // chart. Later segments start where the previous command ends, at
                    // CommandPoints[3].
                    if (i == 0)
                    {
                        MinPoint = this.uiCenterLine.Points[0];
                    }
                    else
                    {
                        MinPoint = this.CommandInfoList[i - 1].CommandPoints[3];
                    }

                    // Each segment ends at the next command's start. The last one ends at the
                    // center line's right end.
                    if (i < this.CommandInfoList.Count)
                    {
                        MaxPoint = this.CommandInfoList[i].CommandPoints[0];
                    }
                    else
                    {
                        MaxPoint = this.uiCenterLine.Points[1];
                    }

                    List<Point> Points = new List<Point>();
                    Points.Add(MinPoint);
                    Points.Add(MaxPoint);
                    // Clip for the gap segments. It leaves 100 px on each side horizontally and
                    // uses CommandChartHeight vertically.
                    Rect PolylineClip = new Rect(-100, 0, ChartWidth + 200, this.CommandChartHeight);
                    Polyline Line = this.CenterLineHitTestList[i];

                    CCommon.SetPolylinePointsWithClips(Line, Points, PolylineClip);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Creates one transparent, 10 px wide segment for the center line. Transparent fill still
        /// takes mouse hits in WPF, so the invisible wide stroke makes the thin visible line easier
        /// to hit.
        /// </summary>
        void AddCenterLineHitTest()
        {
            Polyline Line = null;
            try
            {
                Line = new Polyline();
                // Colour stays transparent. The visible feedback comes from CenterLineInfo, which
                // restyles uiCenterLine itself.
                Line.Stroke = new SolidColorBrush(Colors.Transparent);
                Line.StrokeThickness = HitTest_Thickness;

                Line.StrokeStartLineCap = PenLineCap.Round;
                Line.StrokeEndLineCap = PenLineCap.Round;


                Line.MouseEnter += this.CenterLineHitTest_MouseEnter;
                Line.MouseLeave += this.CenterLineHitTest_MouseLeave;
                Line.MouseLeftButtonDown += this.CenterLineHitTest_MouseLeftButtonDown;

                this.uiCenterLineHitTestsArea.Children.Add(Line);
                this.CenterLineHitTestList.Add(Line);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Mirrors AddCenterLineHitTest: unhooks the three handlers and removes the first segment.
        /// It does nothing when the list is empty.
        /// </summary>
        void RemoveCenterLineHitTest()
        {
            Polyline Line = null;
            try
            {
                if (this.CenterLineHitTestList.Count <= 0)
                {
                    return;
                }

                Line = this.CenterLineHitTestList[0];
                Line.MouseEnter -= this.CenterLineHitTest_MouseEnter;
                Line.MouseLeave -= this.CenterLineHitTest_MouseLeave;
                Line.MouseLeftButtonDown -= this.CenterLineHitTest_MouseLeftButtonDown;

                this.uiCenterLineHitTestsArea.Children.Remove(Line);
                this.CenterLineHitTestList.Remove(Line);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }




        /// <summary>
        /// Maps a value onto a vertical range of twice dcMax, with dcMax at the top. Example: dcMax
        /// 10, height 200: value 10 gives 0, value 0 gives 100 in the middle, value -10 gives 200
        /// at the bottom. dcMax must be non-zero.
        /// </summary>
        static readonly Func<decimal, decimal, double, double> GET_YPOS =
            (dcMax, dcValue, dbHeight) => (double)((dcMax - dcValue) / (dcMax * 2) * ((decimal)(dbHeight)));

        /// <summary>
        /// Draws the position curve and the two shaded belts beyond the positive and negative
        /// stroke limits. The vertical scale is symmetric around position 0, so the larger stroke
        /// magnitude sets the range.
        /// </summary>
        void UpdatePositionLine()
        {
            decimal MaxPosition;
            double XMin;
            double XMax;
            double MaxZeroYPos;
            double PYPos;
            double NYPos;
            MinMaxInfo MinMaxPos;

            List<Point> Points = null;


            CCommandData JustBeforeData = null;
            try
            {
                // The larger of PStroke and -NStroke. Example: PStroke 10, NStroke -20 gives 20.
                // PYPos is then (20 - 10) / 40 × H = H / 4, and NYPos is (20 + 20) / 40 × H = H,
                // the bottom.
                MaxPosition = (this.PStroke > -this.NStroke ? this.PStroke : -this.NStroke);
                MinMaxPos = this.MinMaxPositionInfo;

                XMin = this.uiCenterLine.Points[0].X;
                XMax = this.uiCenterLine.Points[1].X;

                MaxZeroYPos = GET_YPOS(MaxPosition, 0, PositionChartHeight);
                PYPos = GET_YPOS(MaxPosition, this.PStroke, PositionChartHeight);
                NYPos = GET_YPOS(MaxPosition, this.NStroke, PositionChartHeight);


                //  最大値より上の領域
                this.uiPositionMaxBelt.Points[0] = new Point(XMin, -this.uiChartArea.Margin.Top);
                // The upper belt spans from the top of the outer area (minus the top margin, so it
                // covers the margin too) down to the PStroke level, across the center line's full
                // width.
                this.uiPositionMaxBelt.Points[1] = new Point(XMin, PYPos + Position_ChartAreaMargin);
                this.uiPositionMaxBelt.Points[2] = new Point(XMax, PYPos + Position_ChartAreaMargin);
                this.uiPositionMaxBelt.Points[3] = new Point(XMax, -this.uiChartArea.Margin.Top);
                // Shaded lightly while the largest recorded position stays within PStroke, and
                // with the warning colour once it goes past.
                this.uiPositionMaxBelt.Fill = new SolidColorBrush(MinMaxPos.Max <= this.PStroke ? PositionMaxMinBelt_NormalColor : PositionMaxMinBelt_WarningColor);


                //  最小値より下の領域
                this.uiPositionMinBelt.Points[0] = new Point(XMin, this.PositionChartHeight + (this.uiChartArea.Margin.Top + this.uiChartArea.Margin.Bottom));
                // The lower belt spans from the NStroke level down past the bottom margin, across
                // the same width as the upper belt.
                this.uiPositionMinBelt.Points[1] = new Point(XMin, NYPos + Position_ChartAreaMargin);
                this.uiPositionMinBelt.Points[2] = new Point(XMax, NYPos + Position_ChartAreaMargin);
                this.uiPositionMinBelt.Points[3] = new Point(XMax, this.PositionChartHeight + (this.uiChartArea.Margin.Top + this.uiChartArea.Margin.Bottom));
                // Here the check is reversed: the warning shows when the smallest recorded
                // position is below NStroke.
                this.uiPositionMinBelt.Fill = new SolidColorBrush(this.NStroke <= MinMaxPos.Min ? PositionMaxMinBelt_NormalColor : PositionMaxMinBelt_WarningColor);


                // The curve is built left to right: zero before the chart, the position carried in
                // from before the view, each visible command's start and end positions joined by
                // straight lines, then level to the right and back to zero.
                Points = new List<Point>();
                Point PositionPoint;

                //  <<<チャート左端超過位置の座標を追加>>>
                //  t<0での位置は0になるようにする．
                PositionPoint = new Point(-100, GET_YPOS(MaxPosition, 0, PositionChartHeight));
                // A point 100 px left of the chart at position 0, so times before zero read as
                // position 0.
                Points.Add(PositionPoint);

                //  チャート左端時刻直前の移動指令を取得
                JustBeforeData = CDriveDataBase.GetJustBeforDriveData(DriveDataList, ViewStartTime, true) as CCommandData;

                // The position entering the view is either the last command ending before
                // ViewStartTime, at its own end time and end position, or the start position when
                // no earlier command exists.
                PositionPoint = new Point();
                //  チャート左端時刻直前の指令コマンドが存在しないときは，
                //  チャート左端超過位置に開始位置を追加
                if (JustBeforeData == null)
                {
                    PositionPoint.X = -100;
                    PositionPoint.Y = GET_YPOS(MaxPosition, StartPosition, PositionChartHeight);
                }
                //  指令コマンドが存在するときはその終了座標を追加
                else
                {
                    PositionPoint.X = CCommon.TimeToXPositionOnChart(ChartCfgInfo, JustBeforeData.EndTime);
                    PositionPoint.Y = GET_YPOS(MaxPosition, JustBeforeData.EndPosition, PositionChartHeight);
                }
                // Added unconditionally, so the curve always has a starting level even when no
                // command is visible.
                Points.Add(PositionPoint);


                //  表示されているチャート幅の中での移動指令の開始位置と終了位置を追加
                for (int i = 0; i < this.ViewCommandData.Count; i++)
                {
                    // Each command adds two points, at start and end. Between commands the curve
                    // stays level, and during a command it is drawn as a straight ramp.
                    CCommandData CommandData = this.ViewCommandData[i];

                    PositionPoint = new Point();
                    PositionPoint.X = CCommon.TimeToXPositionOnChart(ChartCfgInfo, CommandData.StartTime);
                    PositionPoint.Y = GET_YPOS(MaxPosition, CommandData.StartPosition, PositionChartHeight);
                    Points.Add(PositionPoint);

                    PositionPoint = new Point();
                    PositionPoint.X = CCommon.TimeToXPositionOnChart(ChartCfgInfo, CommandData.EndTime);
                    PositionPoint.Y = GET_YPOS(MaxPosition, CommandData.EndPosition, PositionChartHeight);
                    Points.Add(PositionPoint);
                }


                //  位置波形がチャート右端で水平になるようにする
                PositionPoint = new Point(ChartWidth + 100, Points[Points.Count - 1].Y);
                // The last y already in the list is reused, so the curve stays level out to 100 px
                // beyond the right edge.
                Points.Add(PositionPoint);

                //  チャート右端超過位置に位置0の座標を追加
                PositionPoint = new Point(ChartWidth + 100, GET_YPOS(MaxPosition, 0, PositionChartHeight));
                // Drops back to position 0 outside the right edge, mirroring the left end of the
                // curve.
                Points.Add(PositionPoint);


                //描画範囲計算
                Rect PolylineClip = new Rect(-100, PYPos - Position_ChartAreaMargin, ChartWidth + 200, (NYPos - PYPos) + Position_ChartAreaMargin * 2);
                // The clip covers only the band from PYPos to NYPos, widened by the position
                // margin, so parts of the curve beyond the stroke limits are cut where the belts
                // begin.
                CCommon.SetPolylinePointsWithClips(this.uiPositionLine, Points, PolylineClip);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        /// <summary>
        /// Marks at most one command polyline as selected: the visible one whose command starts at
        /// the host's SelectDriveStartTime. If there is no selection, or the selected command is
        /// not visible, every polyline is cleared.
        /// </summary>
        public void UpdateSelectStatus()
        {
            CCommandPolylineInfo TargetPolylineInfo = null;
            try
            {
                if (this.SelectDriveStartTime != null)
                {
                    TargetPolylineInfo = this.GetCommandInfoByStartTime(SelectDriveStartTime.Value);
                }

                // Every polyline is assigned explicitly, so a selection left over from an earlier
                // update is removed.
                foreach (CCommandPolylineInfo PolylineInfo in this.CommandInfoList)
                {
                    if (PolylineInfo == TargetPolylineInfo)
                    {
                        PolylineInfo.IsSelected = true;
                    }
                    else
                    {
                        PolylineInfo.IsSelected = false;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion



        #region Get系列関数
        /// <summary>
        /// Finds a command's polyline through its position in ViewCommandData. This relies on
        /// CommandInfoList having the same order. Returns null when the object is not in the
        /// visible list or the polyline list is shorter.
        /// </summary>
        CCommandPolylineInfo GetCommandInfoByCommandData(CCommandData in_CommandData)
        {
            CCommandPolylineInfo Ret = null;
            int Index = -1;
            try
            {
                // IndexOf searches by equality in ViewCommandData. An object from an older list
                // finds nothing unless it compares equal.
                Index = this.ViewCommandData.IndexOf(in_CommandData);
                if (Index < 0)
                {
                    return Ret;
                }
                // Guards the short-list case. An Index of 3 needs at least 4 entries.
                if (this.CommandInfoList.Count < Index + 1)
                {
                    return Ret;
                }

                Ret = this.CommandInfoList[Index];
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }
        /// <summary>
        /// Looks the command up by start time in the full DriveDataList and then maps it to a
        /// visible polyline. The result is null when nothing starts there, the entry is not a
        /// CCommandData, or it is outside the view.
        /// </summary>
        CCommandPolylineInfo GetCommandInfoByStartTime(decimal in_dcStartTime)
        {
            CCommandPolylineInfo Ret = null;

            CCommandData CommandData = null;
            try
            {
                // The `as` cast makes non-command drive entries at this time give null instead of
                // throwing.
                CommandData = CDriveDataBase.GetDriveData(DriveDataList, in_dcStartTime) as CCommandData;
                if (CommandData == null)
                {
                    return Ret;
                }
                Ret = this.GetCommandInfoByCommandData(CommandData);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }

        /// <summary>
        /// Finds which hit-test group a canvas belongs to by linear search, then returns the
        /// command polyline at the same index.
        /// </summary>
        CCommandPolylineInfo GetCommandInfoByCommandHitTest(Canvas in_Canvas)
        {
            int Index = -1;
            CCommandPolylineInfo Ret = null;
            try
            {
                foreach (CCommandHitTestInfo HitTestInfo in this.CommandHitTestList)
                {
                    if (HitTestInfo.ParentCanvas == in_Canvas)
                    {
                        Index = this.CommandHitTestList.IndexOf(HitTestInfo);
                        break;
                    }
                }

                // An index of -1 means the canvas is not one of the current groups, for example an
                // event from a group that has already been removed.
                if ((Index < 0) || (this.CommandInfoList.Count < Index + 1))
                {
                    return Ret;
                }

                Ret = this.CommandInfoList[Index];
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }
        /// <summary>
        /// Same search as GetCommandInfoByCommandHitTest, but it returns the data object at the
        /// matched index.
        /// </summary>
        CCommandData GetCommandDataByCommandHitTest(Canvas in_Canvas)
        {
            int Index = -1;
            CCommandData Ret = null;

            foreach (CCommandHitTestInfo HitTestInfo in this.CommandHitTestList)
            {
                if (HitTestInfo.ParentCanvas == in_Canvas)
                {
                    Index = this.CommandHitTestList.IndexOf(HitTestInfo);
                    break;
                }
            }

            // The range is checked against CommandInfoList, which UpdateChart keeps the same
            // length as ViewCommandData.
            if ((Index >= 0) && (this.CommandInfoList.Count >= Index + 1))
            {
                Ret = this.ViewCommandData[Index];
            }

            return Ret;
        }
        /// <summary>
        /// Returns the hit-test group at the command's index in ViewCommandData. It is null when
        /// the command is not visible or the group list has not been grown that far yet.
        /// </summary>
        public CCommandHitTestInfo GetCommandHitTestInfoByCommandData(CCommandData in_CommandData)
        {
            CCommandHitTestInfo Ret = null;
            int Index = -1;
            try
            {
                int TempIndex = this.ViewCommandData.IndexOf(in_CommandData);
                Index = TempIndex;
                if (TempIndex < 0 || this.CommandHitTestList.Count - 1 < Index)
                {
                    return Ret;
                }

                Ret = this.CommandHitTestList[Index];
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }

        /// <summary>
        /// Shows registered and maximum command counts, read from the host when the tooltip is
        /// built, so the counts are current on each hover.
        /// </summary>
        string GetCenterLineToolTipText(Polyline in_Polyline)
        {
            string Ret = "";
            try
            {
                Ret = string.Format(YeResource.GetString("WCHART_SG_REGIST_CMD"), this.RegisteredCommandNum, this.MaxCommandNum);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }

        #endregion




        #region 中央線のヒットテスト用Polyline用イベント
        /// <summary>
        /// Any gap segment highlights the whole center line through the shared CenterLineInfo. The
        /// hovered segment then gets a newly built tooltip.
        /// </summary>
        void CenterLineHitTest_MouseEnter(object sender, MouseEventArgs e)
        {
            Polyline Line = null;
            try
            {
                this.CenterLineInfo.IsMouseOver = true;
                // The tooltip needs the actual segment, which is taken from e.Source. The
                // highlight has already been set before this check.
                if ((Line = e.Source as Polyline) == null)
                {
                    return;
                }
                Line.ToolTip = this.GetCenterLineToolTipText(Line);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        }

        /// <summary>
        /// Clears the shared highlight. Moving straight between two segments clears it and sets it
        /// again, depending on the order in which the leave and enter events arrive.
        /// </summary>
        void CenterLineHitTest_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.CenterLineInfo.IsMouseOver = false;

                if ((e.Source as Polyline) == null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        /// <summary>
        /// Left-clicking a gap on the center line asks the host to insert a command at that time.
        /// The x position is taken relative to uiChartArea, the same origin the time conversion
        /// uses.
        /// </summary>
        void CenterLineHitTest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point MousePos;
            decimal InsertTime = 0;
            try
            {
                // Relative to uiChartArea, so the chart area's margins do not shift the computed
                // time.
                MousePos = e.GetPosition(this.uiChartArea);
                InsertTime = CCommon.XPositionToTimeOnChart(ChartCfgInfo, MousePos.X);

                // Clicks left of time zero, such as on the 10 px extension of the line, are
                // ignored.
                if (InsertTime < 0)
                {
                    return;
                }
                this.ChartParent.InsertCommand(InsertTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion


        #region 指令用Polyline用イベント
        /// <summary>
        /// Highlights the command polyline that matches the hovered group. Groups that are no
        /// longer in the list are ignored.
        /// </summary>
        void CommandHitTest_MouseEnter(object sender, MouseEventArgs e)
        {
            CCommandPolylineInfo PolylineInfo = null;
            try
            {
                if ((e.Source as Canvas) == null)
                {
                    return;
                }

                PolylineInfo = this.GetCommandInfoByCommandHitTest(e.Source as Canvas);
                if (PolylineInfo == null)
                {
                    return;
                }

                PolylineInfo.IsMouseOver = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Clears the highlight set by CommandHitTest_MouseEnter for the same group.
        /// </summary>
        void CommandHitTest_MouseLeave(object sender, MouseEventArgs e)
        {
            CCommandPolylineInfo PolylineInfo = null;
            try
            {
                if ((e.Source as Canvas) == null)
                {
                    return;
                }

                PolylineInfo = this.GetCommandInfoByCommandHitTest(e.Source as Canvas);
                if (PolylineInfo == null)
                {
                    return;
                }


                PolylineInfo.IsMouseOver = false;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// A press selects the command at once, starts a possible drag, and on a double click opens
        /// the editor instead. Mouse capture is taken first, so the move and release handlers on
        /// this control still get events when the pointer leaves the group or the control.
        /// </summary>
        void CommandHitTest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CCommandData CommandData = null;
            try
            {
                // Capture is taken before the sender is checked. CommandChart_MouseLeftButtonUp
                // releases it on every release.
                this.CaptureMouse();

                if ((sender as Canvas) == null)
                {
                    return;
                }

                // The group's index gives the data object, and its start time is what the host
                // uses to identify the command in every call.
                CommandData = this.GetCommandDataByCommandHitTest(sender as Canvas);
                if (CommandData == null)
                {
                    return;
                }

                //  単一クリックの処理
                this.ChartParent.SelectCommand(CommandData.StartTime);

                //  ドラッグ処理用の処理
                this.ButtonDownPos = e.GetPosition(this);
                // Arms the drag: ButtonDownPos, set just above, is where the press happened.
                // CommandChart_MouseMove switches to a real drag only after 3 px of horizontal
                // travel.
                this.IsDragCommand = false;
                this.DragCommandData = CommandData;
                this.DragCommandDistance = 0;

                //  ダブルクリックの処理
                if (e.ClickCount >= 2)
                {
                    //  コマンドの編集をしようとしているときは，
                    //  左クリックによって開始したドラッグを終了させる．
                    this.ButtonDownPos = null;
                    // ClickCount of 2 or more clears all drag state before the editor opens, so a
                    // double click never also moves the command.
                    this.IsDragCommand = false;
                    this.DragCommandData = null;
                    this.DragCommandDistance = 0;

                    this.ChartParent.EditCommand(CommandData.StartTime);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        /// <summary>
        /// Handles two phases. While a press is armed it waits for 3 px of horizontal travel before
        /// starting a drag. During a drag it updates the preview and starts, changes or stops auto
        /// scroll depending on how close the pointer is to either side of this control.
        /// </summary>
        void CommandChart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point MousePos = e.GetPosition(this);
                double XDistance;

                Rect ScrollLeftSmallArea;
                Rect ScrollLeftLargeArea;
                Rect ScrollRightSmallArea;
                Rect ScrollRightLargeArea;


                // Armed but not yet dragging. Vertical movement alone never starts a drag, because
                // only the x difference is checked.
                if (this.ButtonDownPos != null)
                {
                    //  現在位置が左クリック位置から指定マージンを超えて移動したら，
                    //  ドラッグ処理に遷移させる．

                    //  x座標の差
                    XDistance = MousePos.X - this.ButtonDownPos.Value.X;

                    //  差分が指定マージン未満だったら関数から抜ける
                    if (Math.Abs(XDistance) < 3)
                    {
                        return;
                    }

                    //  ボタンダウン処理がされていない状態にして，
                    //  ドラッグ状態にする
                    this.ButtonDownPos = null;
                    // ButtonDownPos is cleared at the same moment, so this branch runs once per
                    // drag and later moves go to the dragging branch.
                    this.IsDragCommand = true;

                    //  ドラッグされたデータの開始時刻の位置と
                    //  マウス位置とのx座標の差を保持する
                    XDistance = CCommon.TimeToXPositionOnChart(ChartCfgInfo, this.DragCommandData.StartTime);
                    // Example: the command starts at x 120 and the pointer is at x 150, which
                    // gives an offset of 30. Later, a pointer at x 200 puts the moved start at x
                    // 170.
                    this.DragCommandDistance = MousePos.X - XDistance;

                    //  プレビューを表示
                    this.ShowCommandPreview(this.DragCommandData, false);
                }


                else if (this.IsDragCommand)
                {
                    // The preview follows the pointer on every move. Auto scroll calls the same
                    // method on its ticks, so the preview also follows the scrolled view.
                    this.UpdateDragPreview();

                    // Scroll zones are measured on this control's full size. The outer 40 px on
                    // each side scroll in large steps, and 40 to 80 px in from the edge scroll in
                    // small steps.
                    ScrollLeftSmallArea = new Rect(new Size(80, this.ActualHeight));
                    ScrollLeftLargeArea = new Rect(new Size(40, this.ActualHeight));

                    ScrollRightSmallArea = new Rect(new Size(80, this.ActualHeight));
                    ScrollRightSmallArea.Offset(this.ActualWidth - 80, 0);

                    ScrollRightLargeArea = new Rect(new Size(40, this.ActualHeight));
                    ScrollRightLargeArea.Offset(this.ActualWidth - 40, 0);


                    // The large zones are checked before the small ones because each small zone
                    // contains its large zone. On a control 1000 wide, x 970 scrolls right in
                    // large steps and x 930 in small steps.
                    if (ScrollRightLargeArea.Contains(MousePos))
                    {
                        this.StartAutoScrollThread(AutoScrollDirections.Right, UnitList.ScrollMovements.Large);
                    }
                    else if (ScrollRightSmallArea.Contains(MousePos))
                    {
                        this.StartAutoScrollThread(AutoScrollDirections.Right, UnitList.ScrollMovements.Small);
                    }
                    else if (ScrollLeftLargeArea.Contains(MousePos))
                    {
                        this.StartAutoScrollThread(AutoScrollDirections.Left, UnitList.ScrollMovements.Large);
                    }
                    else if (ScrollLeftSmallArea.Contains(MousePos))
                    {
                        this.StartAutoScrollThread(AutoScrollDirections.Left, UnitList.ScrollMovements.Small);
                    }
                    else
                    {
                        // Leaving all zones stops scrolling. A later entry into a zone starts a
                        // new thread, which waits its initial delay again.
                        if (this.AutoScrollThread != null)
                        {
                            this.AutoScrollThread.Abort();
                            this.AutoScrollThread = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Places the drag preview at the time the pointer now points to. It reads the live pointer
        /// position, so it works for both mouse moves and auto-scroll ticks. The preview is drawn
        /// in the select colour, red here, when the host reports that the command cannot be moved
        /// there.
        /// </summary>
        void UpdateDragPreview()
        {
            try
            {
                if (!this.IsDragCommand)
                {
                    return;
                }

                // Mouse.GetPosition is used instead of event arguments because the method is also
                // called from AutoScrollExec, which has no event.
                Point MousePos = Mouse.GetPosition(this);

                decimal TimeMovedDistance;
                decimal MovedTime;
                bool ForbidDirection;
                // The pointer x minus the grab offset is the x of the new start point, turned into
                // a time with the current view settings.
                TimeMovedDistance = CCommon.XPositionToTimeOnChart(ChartCfgInfo, MousePos.X - this.DragCommandDistance);

                //  移動後の開始時刻が0未満にならないようにする
                if (TimeMovedDistance < 0)
                {
                    TimeMovedDistance = 0;
                }

                //  移動後の終了時刻がチャート時間の最大値を超えないようにする
                if (TimeMovedDistance + this.DragCommandData.DriveTime > CCommonDef.Chart_Time_Max)
                {
                    // Keeps the whole command inside the chart. Example: maximum time 60, duration
                    // 5, proposed start 58 gives a start of 55.
                    TimeMovedDistance = CCommonDef.Chart_Time_Max - this.DragCommandData.DriveTime;
                }

                // The clamped start time is passed through CCommon.GetNearbyNum with step 0.01
                // before use.
                MovedTime = CCommon.GetNearbyNum(TimeMovedDistance, 0.01m);

                //  移動できるかどうかの判定
                ForbidDirection = !this.ChartParent.IsCanMoveCommand(this.DragCommandData.StartTime, MovedTime);


                // The preview is built from a clone with the moved start time. The dragged data
                // object is not changed until the drop is sent to the host.
                CCommandData MovedCommandData = this.DragCommandData.Clone() as CCommandData;
                MovedCommandData.UpdateStartTime(MovedTime, true);
                this.UpdateCommandPreview(MovedCommandData, ForbidDirection);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Ends a press or drag. On a drag it stops auto scroll, computes the drop time exactly as
        /// the preview did, and sends the change to the host. Then it clears all drag state in
        /// every case.
        /// </summary>
        void CommandChart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point MousePos = e.GetPosition(this);
                // Releases the capture taken in CommandHitTest_MouseLeftButtonDown before any
                // other work.
                this.ReleaseMouseCapture();

                if (this.IsDragCommand)
                {
                    // Scrolling is stopped before the drop time is computed, so no further tick
                    // moves the view under the pointer.
                    if (this.AutoScrollThread != null)
                    {
                        this.AutoScrollThread.Abort();
                        this.AutoScrollThread = null;
                    }

                    decimal DstTimeMovedDistance;
                    decimal MovedTime;

                    // Uses the same offset, clamping and 0.01 step as UpdateDragPreview, so the
                    // drop lands where the last preview was drawn when the pointer has not moved
                    // since.
                    DstTimeMovedDistance = CCommon.XPositionToTimeOnChart(ChartCfgInfo, MousePos.X - this.DragCommandDistance);
                    if (DstTimeMovedDistance < 0)
                    {
                        DstTimeMovedDistance = 0;
                    }

                    if (DstTimeMovedDistance + this.DragCommandData.DriveTime > CCommonDef.Chart_Time_Max)
                    {
                        DstTimeMovedDistance = CCommonDef.Chart_Time_Max - this.DragCommandData.DriveTime;
                    }

                    MovedTime = CCommon.GetNearbyNum(DstTimeMovedDistance, 0.01m);

                    //  リンク元がない場合は開始時刻を変更し，
                    //  リンク元がある場合はタイマを変更する
                    if (this.DragCommandData.LinkSrcData == null)
                    {
                        this.ChartParent.EditCommandStartTime(this.DragCommandData.StartTime, MovedTime);
                    }
                    else
                    {
                        // A command linked from another one is moved by changing its timer by the
                        // time difference instead. Example: start 1.00 and drop 1.50 give a
                        // distance of 0.50.
                        this.ChartParent.EditTimer(this.DragCommandData.LinkSrcData, this.DragCommandData.StartTime, MovedTime - this.DragCommandData.StartTime);
                    }
                    this.HideCommandPreview();
                }

                // Reset in every case, including a plain click and a drag with no host call, so
                // the next press starts clean.
                this.ButtonDownPos = null;
                this.IsDragCommand = false;
                this.DragCommandData = null;
                this.DragCommandDistance = 0;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Keeps at most one scroll thread. In the same direction the running thread is reused and
        /// only the step size changes. A new direction aborts the old thread and starts a new one.
        /// </summary>
        void StartAutoScrollThread(AutoScrollDirections in_ScrollDirection, UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                this.AutoScrollMovement = in_ScrollMovement;

                if (this.AutoScrollThread != null)
                {
                    // Returning here keeps the running thread, so it does not wait its initial
                    // delay again while the pointer moves within one side.
                    if (this.AutoScrollDirection == in_ScrollDirection)
                    {
                        return;
                    }
                    this.AutoScrollThread.Abort();
                    this.AutoScrollThread = null;
                }

                // A background thread, so it does not keep the process alive if a drag is left
                // unfinished when the application closes.
                this.AutoScrollThread = new Thread(AutoScrollThreadProc);
                this.AutoScrollThread.IsBackground = true;
                this.AutoScrollDirection = in_ScrollDirection;
                this.AutoScrollThread.Start();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }



        /// <summary>
        /// Waits 500 ms before the first scroll, then scrolls once every 100 ms until the thread is
        /// aborted. Each step is marshalled to the UI thread, because it touches the host and WPF
        /// elements.
        /// </summary>
        void AutoScrollThreadProc()
        {
            try
            {
                Thread.Sleep(500);

                while (true)
                {
                    // Dispatcher.Invoke blocks until the step has run, so steps never overlap, and
                    // the 100 ms pause comes after each completed step.
                    this.Dispatcher.Invoke(new Action(this.AutoScrollExec));

                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// One scroll step on the UI thread. The direction and step size are read from the fields
        /// each time, so changes made by StartAutoScrollThread take effect on the next tick.
        /// </summary>
        void AutoScrollExec()
        {
            try
            {
                if (this.AutoScrollDirection == AutoScrollDirections.Left)
                {
                    this.ChartParent.ScrollTime_Left(this.AutoScrollMovement);
                }
                else
                {
                    this.ChartParent.ScrollTime_Right(this.AutoScrollMovement);
                }
                // After the view scrolls the pointer has not moved, but it now maps to a different
                // time, so the preview is recomputed.
                this.UpdateDragPreview();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }





        /// <summary>
        /// A right-click selects the command unless it is already selected, remembers it as the
        /// context menu target, and opens the menu defined in the control's resources.
        /// </summary>
        void CommandHitTest_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CCommandPolylineInfo PolylineInfo = null;
            CCommandData CommandData = null;
            try
            {
                if ((sender as Canvas) == null)
                {
                    return;
                }

                PolylineInfo = this.GetCommandInfoByCommandHitTest(sender as Canvas);
                if (PolylineInfo == null)
                {
                    return;
                }

                CommandData = this.GetCommandDataByCommandHitTest(sender as Canvas);
                if (CommandData == null)
                {
                    return;
                }

                // Selection is only requested when needed, so right-clicking the selected command
                // does not send the host a repeated select.
                if (!PolylineInfo.IsSelected)
                {
                    this.ChartParent.SelectCommand(CommandData.StartTime);
                }

                // The menu item handlers act on this stored command, not on whatever is selected
                // when the item is clicked.
                this.ContextMenuParent = CommandData;
                ((ContextMenu)this.Resources["CommandHitTestContextMenu"]).IsOpen = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion



        /// <summary>
        /// 各コンテキストメニューのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiMenuItem_EditCommand_Click(object sender, RoutedEventArgs e)
        {
            // All six menu handlers follow one pattern: a target must be stored and still be in
            // the current visible list. Otherwise the click is ignored, for example after an
            // update replaced the list while the menu was open.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                // The host gets the command's start time, the same key used by every
                // ICommandChartParent operation.
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.EditCommand(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_EditComment_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the edit handler, but it asks the host to edit only the comment.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.EditCommandComment(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }


        private void uiMenuItem_ReverseCommand_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the edit handler. It passes the start time to the host's
            // ReverseCommand.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.ReverseCommand(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }


        private void uiMenuItem_CreateLink_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the edit handler. It starts creating a link from this command, and the
            // host handles the rest.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.StartCreateLink(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_SetDafaultCommand_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the edit handler. It passes the start time to the host's
            // SetDefaultCommand.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.SetDefaultCommand(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiMenuItem_DeleteCommand_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the edit handler. The host deletes the command, and the chart changes
            // only after its next UpdateChart.
            int Index = -1;
            try
            {
                if (this.ContextMenuParent == null)
                {
                    return;
                }
                Index = this.ViewCommandData.IndexOf(this.ContextMenuParent);
                if (Index < 0)
                {
                    return;
                }
                this.ChartParent.RemoveCommand(this.ContextMenuParent.StartTime);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }




        /// <summary>
        /// 指令挿入位置キャレットの位置を取得する
        /// </summary>
        /// <param name="in_dcStartTime">挿入時刻</param>
        /// <returns>キャレットの座標</returns>
        public Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            // Searches the full DriveDataList, not just the visible entries, so the x value can
            // lie outside the chart for an off-screen entry.
            Point Ret = new Point();
            CDriveDataBase DriveData = null;

            decimal Time = 0;
            try
            {
                // An unknown start time raises MAException PARAM_ERR instead of returning a
                // default point.
                DriveData = CDriveDataBase.GetDriveData(this.DriveDataList, in_dcStartTime);
                if (DriveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // Only start and end times are supported. Any other DriveTimeTypes value raises
                // MAException NG.
                switch(in_DriveTimeType)
                {
                    case DriveTimeTypes.StartTime:
                        Time = DriveData.StartTime;
                        break;
                    case DriveTimeTypes.EndTime:
                        Time = DriveData.EndTime;
                        break;
                    default:
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                        break;
                }

                Ret.X = CCommon.TimeToXPositionOnChart(ChartCfgInfo, Time);
                // Y is half of the host's full chart height, not of the margin-adjusted
                // ChartHeight used for drawing.
                Ret.Y = this.ChartParent.ChartHeight / 2;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }






        #region 指令プレビュー表示
        /// <summary>
        /// Draws one extra command polyline above the real ones, used for drag previews and for the
        /// host's own previews. Only one preview exists at a time: any earlier one is removed
        /// first.
        /// </summary>
        public void ShowCommandPreview(CCommandData in_CommandData, bool in_bBold, bool in_bBoldIsSelect = false)
        {
            Polyline Polyline = null;
            CCommandPolylineInfo PolylineInfo = null;
            try
            {
                // Replacing an old preview here means repeated calls never pile up extra
                // polylines.
                this.HideCommandPreview();

                Polyline = new Polyline();

                Polyline.StrokeStartLineCap = PenLineCap.Round;
                Polyline.StrokeEndLineCap = PenLineCap.Round;
                Polyline.Margin = new Thickness(0, Command_ChartAreaMargin, 0, 0);

                PolylineInfo = new CCommandPolylineInfo(Polyline);
                PolylineInfo.NormalColor = Command_NormalColor;
                // Hover colour equals normal colour, so the preview does not react to the pointer.
                PolylineInfo.MouseOverColor = Command_NormalColor;
                // Bold mode uses the normal select colour only when asked. Otherwise it uses red,
                // which the drag preview shows when the host refuses the move.
                PolylineInfo.SelectColor = in_bBoldIsSelect ? Command_SelectColor : Colors.Red;
                PolylineInfo.NormalThickness = Command_NormalThickness;
                PolylineInfo.BoldThickness = Command_BoldThickness;
                PolylineInfo.IsSelected = in_bBold;

                this.uiCommandArea.Children.Add(Polyline);
                // Stored before the points are set, so UpdateCommandPreview and HideCommandPreview
                // can find it.
                this.TempCommandPolylineInfo = PolylineInfo;

                //  オブジェクト更新
                SetCommandPolylinePoints(this.TempCommandPolylineInfo, in_CommandData);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Removes the preview polyline, if there is one, and forgets it. Calling it with no
        /// preview does nothing.
        /// </summary>
        public void HideCommandPreview()
        {
            try
            {
                if (this.TempCommandPolylineInfo == null)
                {
                    return;
                }

                this.uiCommandArea.Children.Remove(this.TempCommandPolylineInfo.Polyline);

                // Clears the polyline reference before dropping the info object, as
                // RemoveCommandInfo does.
                this.TempCommandPolylineInfo.Polyline = null;
                this.TempCommandPolylineInfo = null;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Moves the existing preview to new data and colour state. It does nothing when no preview
        /// is shown, so callers must use ShowCommandPreview first.
        /// </summary>
        public void UpdateCommandPreview(CCommandData in_CommandData, bool in_bBold)
        {
            try
            {
                if (this.TempCommandPolylineInfo == null)
                {
                    return;
                }

                //  プレビューのPolylineを一度削除して追加し直し，
                //  最前面に表示されるようにする．
                this.uiCommandArea.Children.Remove(this.TempCommandPolylineInfo.Polyline);
                this.uiCommandArea.Children.Add(this.TempCommandPolylineInfo.Polyline);


                // IsSelected switches the preview between normal and select colour through
                // CCommandPolylineInfo.UpdatePolylineColor.
                this.TempCommandPolylineInfo.IsSelected = in_bBold;

                //  オブジェクト更新
                SetCommandPolylinePoints(this.TempCommandPolylineInfo, in_CommandData);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        #endregion


        #region おしえて矢印の表示のハンドル
        /// <summary>
        /// Shows the help arrow only while the control is enabled and the host has no drive data.
        /// It reads DriveDataList.Count directly, so the host's list must not be null when this
        /// runs.
        /// </summary>
        void UpdateAssist()
        {
            bool bCondition = true;
            try
            {
                //  コマンドチャートとしてUIの操作をしているか
                if (!this.IsEnabled
                    //  ドライブデータが登録されているか
                    || this.DriveDataList.Count > 0)
                {
                    bCondition = false;
                }


                if (bCondition)
                {
                    this.uiAssistArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    this.uiAssistArrow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        /// <summary>
        /// Returns half of the host's full chart height, the same Y that GetDrivePosition uses.
        /// </summary>
        public double GetCenterLineYPosition(decimal in_dcTime)
        {
            double Ret = 0;
            try
            {
                Ret = this.ChartParent.ChartHeight / 2;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return Ret;
        }
        /// <summary>
        /// Contract between the chart and the host. The properties give the view window, scales,
        /// limits and data, and the methods perform edits. Every command is identified by its start
        /// time as a decimal, so start times must be unique within the data.
        /// </summary>
        public interface ICommandChartParent
        {
            decimal StartPosition { get; }
            double ChartWidth { get; }
            double ChartHeight { get; }
            TimeScales TimeScale { get; }
            decimal ViewScale { get; }
            decimal ViewStartTime { get; }
            uint RegisteredCommandNum { get; }
            uint MaxCommandNum { get; }
            decimal? SelectDriveStartTime { get; }
            decimal MaxCommandSpeed { get; }

            CommandUnits CommandUnit { get; }
            AccelerationUnits AccelerationUnit { get; }

            decimal PStroke { get; }
            decimal NStroke { get; }

            MinMaxInfo MinMaxPositionInfo { get; }

            List<CDriveDataBase> DriveDataList { get; }

            /// <summary>
            /// Insert gets a time computed from a click on the center line, which is zero or later.
            /// </summary>
            void InsertCommand(decimal in_dcInsertTime);
            void EditCommand(decimal in_dcStartTime);
            void RemoveCommand(decimal in_dcStartTime);
            void SelectCommand(decimal in_dcStartTime);
            void EditCommandComment(decimal in_dcStartTime);
            void ReverseCommand(decimal in_dcStartTime);
            void SetDefaultCommand(decimal in_dcStartTime);
            void StartCreateLink(decimal in_dcStartTime);

            /// <summary>
            /// Asked on every drag preview update with the original and proposed start times. The
            /// result only changes the preview's colour.
            /// </summary>
            bool IsCanMoveCommand(decimal in_dcStartTime, decimal in_dcMovedStartTime);
            void EditCommandStartTime(decimal in_dcStartTime, decimal dcDefaultStartTime);
            /// <summary>
            /// Used instead of EditCommandStartTime for linked commands. The last argument is the
            /// change in start time, not a new absolute time.
            /// </summary>
            void EditTimer(CLinkCommandData in_SrcLinkCommandData, decimal in_dcStartTime, decimal in_dcDistance);
            void ScrollTime_Left(UnitList.ScrollMovements in_ScrollMovement);
            void ScrollTime_Right(UnitList.ScrollMovements in_ScrollMovement);
        }
        #region クラス
        /// <summary>
        /// Wraps one polyline with its trapezoid points and three visual states. Any change to a
        /// colour, thickness, hover or selection flag restyles the polyline at once.
        /// </summary>
        class CCommandPolylineInfo
        {
            /// <summary>
            /// Unclipped trapezoid points: start, acceleration end, deceleration start, end. They
            /// are set by SetCommandPolylinePoints and read by index in the hit-test builders.
            /// </summary>
            public Point[] CommandPoints;
            public Polyline Polyline;

            double _NormalThickness;
            double _BoldThickness;

            Color _NormalColor;
            Color _MouseOverColor;
            Color _SelectColor;

            bool _IsMouseOver;
            bool _IsSelected;

            #region プロパティ
            public double NormalThickness
            {
                get
                {
                    return this._NormalThickness;
                }
                set
                {
                    // Each setter returns early when the value is unchanged, so repeated
                    // assignments do not replace the brush again.
                    if (this._NormalThickness == value)
                    {
                        return;
                    }
                    this._NormalThickness = value;
                    this.UpdatePolylineColor();
                }
            }
            public double BoldThickness
            {
                get
                {
                    return this._BoldThickness;
                }
                set
                {
                    if (this._BoldThickness == value)
                    {
                        return;
                    }
                    this._BoldThickness = value;
                    this.UpdatePolylineColor();
                }
            }
            public Color NormalColor
            {
                get
                {
                    return this._NormalColor;
                }
                set
                {
                    if (this._NormalColor == value)
                    {
                        return;
                    }
                    this._NormalColor = value;
                    this.UpdatePolylineColor();
                }
            }
            public Color MouseOverColor
            {
                get
                {
                    return this._MouseOverColor;
                }
                set
                {
                    if (this._MouseOverColor == value)
                    {
                        return;
                    }
                    this._MouseOverColor = value;
                    this.UpdatePolylineColor();
                }
            }
            public Color SelectColor
            {
                get
                {
                    return this._SelectColor;
                }
                set
                {
                    if (this._SelectColor == value)
                    {
                        return;
                    }
                    this._SelectColor = value;
                    this.UpdatePolylineColor();
                }
            }
            public bool IsMouseOver
            {
                get
                {
                    return this._IsMouseOver;
                }
                set
                {
                    if (this._IsMouseOver == value)
                    {
                        return;
                    }
                    this._IsMouseOver = value;
                    this.UpdatePolylineColor();
                }
            }

            public bool IsSelected
            {
                get
                {
                    return this._IsSelected;
                }
                set
                {
                    if (this._IsSelected == value)
                    {
                        return;
                    }
                    this._IsSelected = value;
                    this.UpdatePolylineColor();
                }
            }
            #endregion



            /// <summary>
            /// A polyline is required because every restyle writes to it. Passing null fails here
            /// instead of at the first colour change.
            /// </summary>
            public CCommandPolylineInfo(Polyline in_Polyline)
            {
                if (in_Polyline == null)
                {
                    throw new NullReferenceException();
                }

                this.Polyline = in_Polyline;

                // Applies styling right away. The colours and thicknesses assigned afterwards each
                // trigger another restyle.
                this.UpdatePolylineColor();
            }


            /// <summary>
            /// Selected wins over hover, and hover wins over normal. Selected and hover both use
            /// the bold thickness. A new brush is created on each change.
            /// </summary>
            void UpdatePolylineColor()
            {
                if (this.IsSelected)
                {
                    this.Polyline.Stroke = new SolidColorBrush(this.SelectColor);
                    this.Polyline.StrokeThickness = this.BoldThickness;
                }
                else if (this.IsMouseOver)
                {
                    this.Polyline.Stroke = new SolidColorBrush(this.MouseOverColor);
                    this.Polyline.StrokeThickness = this.BoldThickness;
                }
                else
                {
                    this.Polyline.Stroke = new SolidColorBrush(this.NormalColor);
                    this.Polyline.StrokeThickness = this.NormalThickness;
                }
            }
        }


        /// <summary>
        /// Transparent hit-test shapes for one command, grouped under one canvas so the chart can
        /// treat the group as a single mouse target. The shapes have fixed point counts so their
        /// point lists can be filled in by position.
        /// </summary>
        public class CCommandHitTestInfo
        {
            public Canvas ParentCanvas
            {
                get; private set;
            }

            public Polyline StartPolyline
            {
                get; private set;
            }
            public Polyline EndPolyline
            {
                get; private set;
            }
            public Polyline CommandSpeedPolyline
            {
                get; private set;
            }
            public Polyline AccelerationPolyline
            {
                get; private set;
            }
            public Polyline DecelerationPolyline
            {
                get; private set;
            }
            public Polyline MovingPolyline
            {
                get; private set;
            }
            public Polygon MovementPolygon
            {
                get; private set;
            }


            /// <summary>
            /// Children are added in reverse order of importance: later children are drawn above
            /// and take hits first. So the start and end marks win over the slopes and level lines,
            /// and all of them win over the filled polygon.
            /// </summary>
            public CCommandHitTestInfo()
            {
                this.StartPolyline = CreatePolyline();
                this.EndPolyline = CreatePolyline();
                this.CommandSpeedPolyline = CreatePolyline();
                this.AccelerationPolyline = CreatePolyline();
                this.DecelerationPolyline = CreatePolyline();
                this.MovingPolyline = CreatePolyline();
                this.MovementPolygon = CreatePolygon();

                this.ParentCanvas = new Canvas();
                // Added first, so the polygon lies under every line and only takes clicks inside
                // the trapezoid where no line is hit.
                this.ParentCanvas.Children.Add(this.MovementPolygon);
                this.ParentCanvas.Children.Add(this.MovingPolyline);
                this.ParentCanvas.Children.Add(this.DecelerationPolyline);
                this.ParentCanvas.Children.Add(this.AccelerationPolyline);
                this.ParentCanvas.Children.Add(this.CommandSpeedPolyline);
                this.ParentCanvas.Children.Add(this.EndPolyline);
                this.ParentCanvas.Children.Add(this.StartPolyline);
            }
            /// <summary>
            /// Same transparent 10 px round-capped stroke as the center-line gap segments, with a
            /// wide area that takes hits.
            /// </summary>
            Polyline CreatePolyline()
            {
                Polyline Ret = null;
                Ret = new Polyline();
                Ret.Stroke = new SolidColorBrush(Colors.Transparent);
                Ret.StrokeThickness = CommandChart.HitTest_Thickness;
                // Two placeholder points. UpdateCommandHitTest passes each line to
                // CCommon.SetPolylinePointsWithClips with its actual two points.
                Ret.Points.Add(new Point());
                Ret.Points.Add(new Point());

                Ret.StrokeStartLineCap = PenLineCap.Round;
                Ret.StrokeEndLineCap = PenLineCap.Round;

                return Ret;
            }
            /// <summary>
            /// Four placeholder points, one for each trapezoid corner. The transparent fill makes
            /// the whole interior take hits.
            /// </summary>
            Polygon CreatePolygon()
            {
                Polygon Ret = null;
                Ret = new Polygon();
                Ret.Fill = new SolidColorBrush(Colors.Transparent);
                Ret.Points.Add(new Point());
                Ret.Points.Add(new Point());
                Ret.Points.Add(new Point());
                Ret.Points.Add(new Point());
                return Ret;
            }
        }
        #endregion
    }
}
