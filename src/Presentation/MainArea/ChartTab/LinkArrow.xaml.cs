/*
 * Draws one vertical link arrow on a Canvas between two Y positions and recolors it by state.
 * SetPosition places and sizes the control, and flips it vertically when the end lies above the
 * start. UpdateLineArrowColor picks the color and stroke width from IsSelected and the mouse-over
 * state. The constructor, the IsSelected setter and the mouse enter/leave handlers each rerun it,
 * so the look follows the current state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Function.Define;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// LinkArrow.xaml の相互作用ロジック
    /// </summary>
    public partial class LinkArrow : UserControl
    {
        /// <summary>
        /// 転送元情報
        /// </summary>
        public CLinkCommandData SrcDriveData;

        /// <summary>
        /// 転送先情報
        /// </summary>
        public CLinkCommandData DstDriveData;

        /// <summary>
        /// タイママーク
        /// </summary>
        public Polygon TimerPolygon;

        /// <summary>
        /// マウスクリック判定のための線の太さ
        /// </summary>
        private static readonly double HitTest_Thickness = 10.0;
        
        /// <summary>
        /// 通常のマウスカーソルのある無し共通の矢印の色
        /// </summary>
        private static readonly Color Link_NormalColor = Colors.Black;

        /// <summary>
        /// マウスカーソルが上にあるときの矢印の色
        /// </summary>
        private static readonly Color Link_MouseOverColor = Color.FromRgb( 255, 180, 100 );

        /// <summary>
        /// マウスをクリックして選択したときの矢印の色
        /// </summary>
        private static readonly Color Link_SelectColor = Color.FromRgb(255, 126, 0);
        
        /// <summary>
        /// 通常のマウスカーソルが重なっていないときのアローの幅
        /// </summary>
        private static readonly double Link_NormalThickness = 1.0;

        /// <summary>
        /// マウスカーソルが重なったり選択されたときのアローの幅
        /// </summary>
        private static readonly double Link_BoldThickness = 3.0;
        
        /// <summary>
        /// 選択状態
        /// </summary>
        private bool _IsSelected = false;
        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                // Returning early when the value is unchanged skips rebuilding the brush, so only
                // a real change repaints.
                if (this._IsSelected == value) return;
                this._IsSelected = value;
                this.UpdateLineArrowColor();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LinkArrow()
        {
            // InitializeComponent must run first, because the named elements used below exist only
            // after it. The 10-unit hit-test stroke then gives a wider clickable band than the
            // 1-unit visible line, and the color update sets the initial normal look.
            this.InitializeComponent();
            this.uiHitTest_Dummy.StrokeThickness = HitTest_Thickness;
            this.UpdateLineArrowColor();
        }

        /// <summary>
        /// 状態によって線の色を更新する
        /// </summary>
        private void UpdateLineArrowColor()
        {
            Color co = Colors.White;
            double th;
            // Selection outranks mouse-over, so a selected arrow under the cursor keeps the select
            // color. Both of those states use the 3-unit bold width, while the normal state is
            // black at 1 unit.
            if (this.IsSelected == true)
            {
                co = Link_SelectColor;
                th = Link_BoldThickness;
            }
            else if (this.IsMouseOver == true)
            {
                co = Link_MouseOverColor;
                th = Link_BoldThickness;
            }
            else
            {
                co = Link_NormalColor;
                th = Link_NormalThickness;
            }

            // A new brush is built on each call, and only the visible arrow element is restyled;
            // the hit-test element keeps its fixed thickness.
            this.uiArrow_Dummy.Stroke = new System.Windows.Media.SolidColorBrush(co);
            this.uiArrow_Dummy.StrokeThickness = th;

        }

        /// <summary>
        /// 座標(矢の終点はY座標だけ意識している)
        /// </summary>
        /// <param name="in_StartPosition"></param>
        /// <param name="in_dbEndPositionY"></param>
        public void SetPosition(Point in_StartPosition, double in_dbEndPositionY)
        {
            try
            {
                // When the end is lower on screen than the start, for example start (100, 50) and
                // end 200, the result is ScaleY 1, Top 50 and Height 150. Left centers the control
                // on X: with Width 20 and X 100, Left is 90, which needs Width to be an explicit
                // number.
                if (in_StartPosition.Y < in_dbEndPositionY)
                {
                    // 他方の位置より下（時系列的には古い）にある場合
                    this.uiScaleDef.ScaleY = 1;
                    this.SetValue(Canvas.LeftProperty, -(this.Width / 2) + in_StartPosition.X);
                    this.SetValue(Canvas.TopProperty, in_StartPosition.Y);

                    // 高さを調整
                    this.Height = in_dbEndPositionY - in_StartPosition.Y;
                }
                else
                {
                    // 他方の位置より上（時系列的には新しい）にある場合
                    this.uiScaleDef.ScaleY = -1;
                    // ScaleY -1 mirrors the drawing so the arrow points upward. For example, start
                    // (100, 200) and end 50 give Top 50 and Height 150; equal Y values also land
                    // here.
                    this.SetValue(Canvas.LeftProperty, -(this.Width / 2) + in_StartPosition.X);
                    this.SetValue(Canvas.TopProperty, in_dbEndPositionY);

                    // 高さを調整
                    this.Height = in_StartPosition.Y - in_dbEndPositionY;

                    // With equal Y values the height would be 0, so it is raised to 0.001.
                    if (this.Height < 1)
                    {
                        // XAML上、高さを0にできないので・・・
                        this.Height = 0.001;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void LinkArrow_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // When MouseEnter is raised IsMouseOver is already true, so recomputing gives the
                // hover look unless the arrow is selected.
                this.UpdateLineArrowColor();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void LinkArrow_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // IsMouseOver is false here, so the arrow falls back to black at 1 unit, or keeps
                // the select color if it is selected.
                this.UpdateLineArrowColor();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        
    } // public partial class LinkArrow : UserControl
} // namespace MAWorks.Presentation.MainArea.ChartTab
