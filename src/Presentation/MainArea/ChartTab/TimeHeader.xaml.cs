/*
 * Draws a horizontal time ruler for a chart in three layers: text labels in the top area, tick
 * marks in the scale area and finer text labels in the bottom area. InitHeader stores the UnitList
 * that supplies time scale, zoom, start time, maximum time and pixel width. UpdateTimeHeader then
 * copies those values into a ChartConfigInfo and redraws each layer. Each layer steps time forward
 * by a fixed amount chosen by the TimeScale, converts each step to an x position, and stops when
 * the time passes the maximum or the x position reaches the chart width. Elements are kept in
 * per-layer lists, reused by index across redraws, and any surplus ones are removed at the end of
 * each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// 時間ヘッダー
    /// </summary>
    public partial class TimeHeader : UserControl
    {
        /// <summary>
        /// Set TimeUnit.
        /// </summary>
        private UnitList UnitList;

        /// <summary>
        /// Each property falls back to a fixed default when InitHeader has not supplied a UnitList;
        /// EndLineTime falls back to ChartMaxTime rather than to a constant.
        /// </summary>
        public TimeScales TimeScale { get { if (UnitList == null) { return TimeScales.Unknown; } return UnitList.TimeScale; } }
        public decimal ViewScale { get { if (UnitList == null) { return (decimal)1.0; } return UnitList.ViewScale; } }
        public decimal ViewStartTime { get { if (UnitList == null) { return (decimal)0.00; } return UnitList.ViewStartTime; } }
        public decimal ChartMaxTime { get { if (UnitList == null) { return CCommonDef.Chart_Time_Max; } return UnitList.ChartMaxTime; } }
        public decimal EndLineTime { get { if (UnitList == null) { return ChartMaxTime; } return UnitList.EndLineTime; } }

        /// <summary>
        /// Pools of elements already added to the matching area, kept in drawing order so that a
        /// redraw rewrites element i instead of creating a new one.
        /// </summary>
        List<TextBlock> TopLabels;
        List<Polyline> ScaleLines;
        List<TextBlock> BottomLabels;

        /// <summary>
        /// constructor
        /// </summary>
        public TimeHeader()
        {
            InitializeComponent();
            TopLabels = new List<TextBlock>();
            ScaleLines = new List<Polyline>();
            BottomLabels = new List<TextBlock>();
        }

        /// <summary>
		/// 初期化する
		/// </summary>
		public void InitHeader(UnitList in_UnitList)
        {
            // Any exception is handed to CMAException.ThrowException instead of escaping directly.
            try
            {
                UnitList = in_UnitList;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// InitHeader must run first: the layer methods read UnitList.ChartAreaWidth directly,
        /// without the null fallbacks the properties give.
        /// </summary>
        public void UpdateTimeHeader()
        {
            // All three layers receive the same snapshot of scale, zoom and start time, so they
            // convert times to x positions with identical values.
            ChartConfigInfo chartInfo = new ChartConfigInfo();
            chartInfo.TimeScale = this.TimeScale;
            chartInfo.ViewScale = this.ViewScale;
            chartInfo.ViewStartTime = this.ViewStartTime;

            UpdateTimeHeader_Top(chartInfo);
            UpdateTimeHeader_Scale(chartInfo);
            UpdateTimeHeader_Bottom(chartInfo);
        }

        private void UpdateTimeHeader_Top(ChartConfigInfo in_chartInfo)
        {
            decimal dTermTime = 0;
            // Label step in seconds: one second for both millisecond scales, sixty for sec_1.
            switch (in_chartInfo.TimeScale)
            {
                case TimeScales.ms_10:  dTermTime = (decimal)1;  break;
                case TimeScales.ms_100: dTermTime = (decimal)1;  break;
                case TimeScales.sec_1:  dTermTime = (decimal)60; break;
            }

            // Starting one step before the value from GetFirstNum lets a label whose time lies
            // just left of the view still appear, since labels are kept down to x = -100.
            decimal dTime = CCommon.GetFirstNum(this.ViewStartTime, dTermTime);
            dTime -= dTermTime;

            int i = 0;
            double dXPos = 0;
            do
            {
                dXPos = 0;
                string strTimeFormat = "{0,0:0}min {1,0:00}.{2,0:00}sec";
                if (dTime > this.ChartMaxTime) break;

                dXPos = CCommon.TimeToXPositionOnChart(in_chartInfo, dTime);
                // Only labels within [-100, width) with a nonnegative time use up a pool slot; any
                // other step just advances the time.
                if (dXPos >= -100 && dXPos < UnitList.ChartAreaWidth && dTime >= (decimal)0)
                {
                    TextBlock timeTextBlock = null; 
                    // The pool grows only when index i has no element yet; a new label is styled
                    // once and added to uiTopArea.
                    if (TopLabels.Count <= i)
                    {
                        timeTextBlock = new TextBlock();
                        TopLabels.Add(timeTextBlock);

                        timeTextBlock.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(93, 95, 101));
                        timeTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        timeTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        this.uiTopArea.Children.Add(timeTextBlock);
                    }
                    else
                    {
                        timeTextBlock = TopLabels[i];
                    }

                    // Splits dTime into whole minutes (h), whole seconds (m) and hundredths (s).
                    // For dTime = 75.5: h = (75.5 - 15.5) / 60 = 1, m = 75.5 - 60 - 0.5 = 15, s =
                    // (75.5 - 60 - 15 - 0) / 0.01 = 50, giving "1min 15.50sec".
                    decimal h = (dTime - dTime % ((decimal)1 * 60)) / (decimal)60;
                    decimal m = (dTime - h * (decimal)60 - dTime % 1) / (decimal)1;
                    decimal s = (dTime - h * (decimal)60 - m * (decimal)1 - dTime % (decimal)0.01) / (decimal)0.01;

                    timeTextBlock.Text = string.Format(strTimeFormat, h, m, s);
                    // The left margin puts the label's left edge at the step's x position.
                    timeTextBlock.Margin = new Thickness(dXPos, 0, 0, 0);

                    i++;
                }
                dTime += dTermTime;
            } while (!(dXPos >= UnitList.ChartAreaWidth));

            //エラー防止のためListUpdateを必要な部分まで回す
            for (; this.TopLabels.Count > i; ){
                // Elements from index i onward were not used in this pass, so they are removed
                // from both the area and the pool; removing at i each time moves the next surplus
                // element into that index.
                TextBlock timeTextBlock = this.TopLabels[i];
                this.uiTopArea.Children.Remove(timeTextBlock);
                this.TopLabels.RemoveAt(i);
            }
        }

        private void UpdateTimeHeader_Scale(ChartConfigInfo in_chartInfo)
        {
            decimal dTermTime = 0;
            bool isDraw5Line = false;
            bool isDraw1Line = false;

            // Tick step: 0.001 s for ms_10, where only every tenth tick is drawn; 0.01 s and 0.1 s
            // for the other two scales, where every tick is drawn.
            switch (in_chartInfo.TimeScale)
            {
                case TimeScales.ms_10:
                    dTermTime = (decimal)0.001; isDraw5Line = false; isDraw1Line = false; break;
                case TimeScales.ms_100:
                    dTermTime = (decimal)0.01; isDraw5Line = true; isDraw1Line = true; break;
                case TimeScales.sec_1:
                    dTermTime = (decimal)0.1; isDraw5Line = true; isDraw1Line = true; break;
            }

            decimal dTime = CCommon.GetFirstNum(this.ViewStartTime, dTermTime);

            double dFirstPos = -1;
            double dEndPos = -1;

            // If an earlier tick time exists before the first one in view, the top line starts at
            // the left edge (x = 0) instead of at the first drawn tick.
            if (dTime - dTermTime >= 0)
            {
                dFirstPos = 0;
            }

            int i = 0;
            while (true)
            {
                double dXPos = 0;
                if (dTime > this.ChartMaxTime) break;

                // A tick that is not on a ten-step boundary is skipped when its kind is turned
                // off; a skipped step never reaches the width check below.
                if (dTime % (dTermTime * 10) != (decimal)0)
                {
                    if (dTime % (dTermTime *  5) == (decimal)0 && !isDraw5Line) { dTime += dTermTime; continue; }
                    if (!isDraw1Line) { dTime += dTermTime; continue; }
                } 
                dXPos = CCommon.TimeToXPositionOnChart(in_chartInfo, dTime);
                // Ticks use a lower bound of 0 rather than the labels' -100.
                if (dXPos >= 0 && dXPos < UnitList.ChartAreaWidth && dTime >= (decimal)0)
                {
                    Polyline scaleLine = null;
                    if (ScaleLines.Count <= i)
                    {
                        scaleLine = new Polyline();
                        ScaleLines.Add(scaleLine);

                        scaleLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                        this.uiScaleArea.Children.Add(scaleLine);
                    }
                    else
                    {
                        scaleLine = ScaleLines[i];
                    }
                    scaleLine.Points.Clear();

                    // Tick height shows the step's rank: 20 px on multiples of ten steps, 10 px on
                    // multiples of five and 5 px otherwise. With sec_1, time 1.0 gives 20 px, 0.5
                    // gives 10 px and 0.3 gives 5 px.
                    if (dTime % (dTermTime * 10) == (decimal)0)
                    {
                        scaleLine.Points.Add(new Point(0, 0));
                        scaleLine.Points.Add(new Point(0, 20));
                    }
                    else if (dTime % (dTermTime * 5) == (decimal)0)
                    {
                        scaleLine.Points.Add(new Point(0, 0));
                        scaleLine.Points.Add(new Point(0, 10));
                    }
                    else
                    {
                        scaleLine.Points.Add(new Point(0, 0));
                        scaleLine.Points.Add(new Point(0, 5));
                    }
                    // The position is set through the Canvas attached properties; the polyline's
                    // own points only carry its height.
                    scaleLine.SetValue(Canvas.TopProperty, (double)0);
                    scaleLine.SetValue(Canvas.LeftProperty, dXPos);

                    // The first and last drawn x positions bound the top line.
                    if (dFirstPos < 0) dFirstPos = dXPos;
                    dEndPos = dXPos;

                    i++;
                }
                dTime += dTermTime;
                // Reaching the right edge ends the loop and stretches the top line to the full
                // chart width.
                if (dXPos >= UnitList.ChartAreaWidth)
                {
                    dEndPos = UnitList.ChartAreaWidth;
                    break;
                }
            }

            //エラー防止のためListUpdateを必要な部分まで回す
            for (;ScaleLines.Count > i;){
                Polyline scaleLine = ScaleLines[i];
                this.uiScaleArea.Children.Remove(scaleLine);
                ScaleLines.RemoveAt(i);
            }

            // A bound still at -1 means no span was found, so the top line is hidden instead of
            // being sized from it.
            if (dFirstPos < 0 || dEndPos < 0)
            {
                this.uiTopLine.Visibility = Visibility.Collapsed;
                return;
            }
            uiTopLine.SetValue(Canvas.LeftProperty, dFirstPos);
            uiTopLine.Width = dEndPos - dFirstPos;
            uiTopLine.Visibility = Visibility.Visible;
        }

        private void UpdateTimeHeader_Bottom(ChartConfigInfo in_chartInfo)
        {
            decimal dTermTime = 0;

            // Label step of 0.01 s, 0.1 s or 1 s, which matches the ten-step length of the ticks,
            // so one label falls on each tallest tick.
            switch (in_chartInfo.TimeScale)
            {
                case TimeScales.ms_10:  dTermTime = (decimal)0.01; break;
                case TimeScales.ms_100: dTermTime = (decimal)0.1; break;
                case TimeScales.sec_1:  dTermTime = (decimal)1; break;
            }

            decimal dTime = CCommon.GetFirstNum(this.ViewStartTime, dTermTime);
            // Same one-step-back start as the top labels.
            dTime -= dTermTime;

            int i = 0;
            double dXPos = 0;
            do
            {
                dXPos = 0;
                if (dTime > this.ChartMaxTime) break;

                dXPos = CCommon.TimeToXPositionOnChart(in_chartInfo, dTime);
                if (dXPos >= -100 && dXPos < UnitList.ChartAreaWidth && dTime >= (decimal)0)
                {
                    TextBlock timeTextBlock = null;
                    if (BottomLabels.Count <= i)
                    {
                        timeTextBlock = new TextBlock();
                        BottomLabels.Add(timeTextBlock);

                        timeTextBlock.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                        timeTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        timeTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        this.uiBottomArea.Children.Add(timeTextBlock);
                    }
                    else
                    {
                        timeTextBlock = BottomLabels[i];
                    }

                    // The millisecond scales show the fractional second as two digits, and sec_1
                    // shows the whole value. For dTime = 2.35, (2.35 % 1) * 100 = 35 gives ".35";
                    // with sec_1, 42 gives "42".
                    switch (in_chartInfo.TimeScale)
                    {
                        case TimeScales.ms_10:
                            timeTextBlock.Text = string.Format(".{0,0:00}", (dTime % 1) * 100);
                            break;
                        case TimeScales.ms_100:
                            timeTextBlock.Text = string.Format(".{0,0:00}", (dTime % 1) * 100);
                            break;
                        case TimeScales.sec_1:
                            timeTextBlock.Text = string.Format("{0,0:0}", dTime);
                            break;
                    }

                    timeTextBlock.Margin = new Thickness(dXPos, 0, 0, 0);
                    i++;
                }
                dTime += dTermTime;
            } while (!(dXPos >= UnitList.ChartAreaWidth));

            //エラー防止のためListUpdateを必要な部分まで回す
            for (; this.BottomLabels.Count > i; ){
                // Same trimming of unused pooled labels as in the top layer.
                TextBlock timeTextBlock = this.BottomLabels[i];
                uiBottomArea.Children.Remove(timeTextBlock);
                this.BottomLabels.RemoveAt(i);
            }
        }
	}
}
