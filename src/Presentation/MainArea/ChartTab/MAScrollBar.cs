/*
 * Scroll bar whose Maximum is not fixed but follows Value, sitting MaximumMargin above it within
 * the extra bounds MinMaximum and MaxMaximum. The range therefore grows as the user scrolls toward
 * the end, until MaxMaximum is reached. The overrides and property callbacks push the bounds back
 * into the order Minimum ≤ MinMaximum ≤ Maximum ≤ MaxMaximum. They use the IsEnable flags so their
 * own corrective assignments do not re-run the same checks. OnValueChanged and the Scroll handler
 * call UpdateMaximum after value changes, except during a thumb drag. ForceSetValue sets a value
 * beyond the current Maximum by widening the range first.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using MAWorks.Function.Common;


namespace MAWorks.Presentation.MainArea.ChartTab
{
    internal class MAScrollBar : ScrollBar
    {
        #region 定数定義

        /// <summary>
        /// MinMaximum starts at 0 and MaxMaximum at 1, so an unconfigured bar can widen its Maximum
        /// only up to 1.
        /// </summary>
        private static readonly double MinMaximum_DefaultValue = 0.0d;

        public static readonly DependencyProperty MinMaximumProperty =
            DependencyProperty.Register("MinMaximum", typeof(double), typeof(MAScrollBar),
            new PropertyMetadata(MinMaximum_DefaultValue, OnMinMaximumChanged));

        /// <summary>
        /// Gap kept between Value and Maximum while the range can still grow. Example: Value 5 at
        /// Maximum 5 with MaxMaximum 10 makes Maximum 5.00001.
        /// </summary>
        private static readonly double MaximumMargin = 0.00001d;

        private static readonly double MaxMaximum_DefaultValue = 1.0d;

        public static readonly DependencyProperty MaxMaximumProperty =
            DependencyProperty.Register("MaxMaximum", typeof(double), typeof(MAScrollBar),
            new PropertyMetadata(MaxMaximum_DefaultValue, OnMaxMaximumChanged));

        #endregion

        /// <summary>
        /// Re-entrancy guards: each is cleared while the matching callback assigns its own
        /// property, so the nested notification returns at once instead of clamping and notifying a
        /// second time.
        /// </summary>
        private bool IsEnableOnMinMaximumChanged;
        private bool IsEnableOnMaximumChanged;
        private bool IsEnableOnMaxMaximumChanged;
        /// <summary>
        /// The value before the latest change, recorded in OnValueChanged and compared in the
        /// Scroll handler to tell whether an increment was cut short by Maximum.
        /// </summary>
        private double OldValue_Backup;
        /// <summary>
        /// True from a ThumbTrack event until the next end or jump event; while it is set, value
        /// changes do not move Maximum.
        /// </summary>
        private bool IsThumbScroll;

        /// <summary>
        /// MinMaximum is raised before the base call, so a larger Minimum never leaves MinMaximum
        /// below it. Example: moving Minimum to 5 while MinMaximum is 3 makes MinMaximum 5, and its
        /// callback may then raise MaxMaximum and Maximum.
        /// </summary>
        protected override void OnMinimumChanged(double in_dbOldMinimum, double in_dbNewMinimum)
        {
            try
            {
                // オーバーライド前に必ず最小最大値を設定する。
                if (this.MinMaximum < in_dbNewMinimum)
                {
                    this.MinMaximum = in_dbNewMinimum;
                }

                base.OnMinimumChanged(in_dbOldMinimum, in_dbNewMinimum);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 画面上の移動可能範囲の最小値。
        /// </summary>
        public double MinMaximum
        {
            get { return (double)GetValue(MinMaximumProperty); }
            set { SetValue(MinMaximumProperty, value); }
        }

        #region 変更通知

        /// <summary>
        /// MinMaximumプロパティ変更による直接呼出しを禁止する目的で、
        /// 静的呼出し専用にする。
        /// 非staticメソッドにすると、
        /// 　・直接のメソッド呼出しで、アサーションを回避可能になる。
        /// 　・２引数あるDependencyPropertyにSetValueしてしまうのは致命的。
        /// しかも回避不能＋例外スローを確認するまで気づかず。
        /// </summary>
        /// <param name="in_object">DependencyObject。</param>
        /// <param name="in_e">イベントデータ。</param>
        private static void OnMinMaximumChanged(DependencyObject in_object,
                                                DependencyPropertyChangedEventArgs in_e)
        {
            try
            {
                MAScrollBar mas = in_object as MAScrollBar;
                if (mas == null)
                {
                    throw new Exception();
                }

                // Returns when the change came from the clamp below, leaving the outer call to
                // finish the checks and raise the virtual hook once.
                if (!mas.IsEnableOnMinMaximumChanged)
                {
                    return;
                }

                double dbOldMinMaximum = (double)in_e.OldValue;
                double dbNewMinMaximum = (double)in_e.NewValue;

                // Example: with Minimum 2, setting MinMaximum to 1 yields 2.
                if (dbNewMinMaximum < mas.Minimum)
                {
                    mas.IsEnableOnMinMaximumChanged = false;

                    // 最小値以下にならないようにする。
                    dbNewMinMaximum = mas.MinMaximum = mas.Minimum;

                    mas.IsEnableOnMinMaximumChanged = true;
                }

                // Raising MinMaximum drags MaxMaximum and then Maximum up with it; this order
                // matters, because Maximum's own clamp would otherwise cut it back to the old
                // MaxMaximum.
                if (mas.MaxMaximum < dbNewMinMaximum)
                {
                    mas.MaxMaximum = dbNewMinMaximum;
                }

                if (mas.Maximum < dbNewMinMaximum)
                {
                    mas.Maximum = dbNewMinMaximum;
                }

                // The hook is skipped when clamping left the value unchanged.
                if (dbOldMinMaximum == dbNewMinMaximum)
                {
                    return;
                }

                mas.OnMinMaximumChanged(dbOldMinMaximum, dbNewMinMaximum);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// あらかじめ用意しておく。
        /// </summary>
        /// <param name="in_dbOldMinMaximum">変更前のスクロールバー最小値。</param>
        /// <param name="in_dbNewMinMaximum">変更後のスクロールバー最小値。</param>
        protected virtual void OnMinMaximumChanged(double in_dbOldMinMaximum, double in_dbNewMinMaximum)
        {
        }

        /// <summary>
        /// Clamps a new Maximum into [MinMaximum, MaxMaximum] and, if Value sits exactly on it with
        /// room left, lifts it by MaximumMargin. Example: with MaxMaximum 10 and old Maximum 10,
        /// setting 12 is clamped back to 10; old equals new, so the base notification is skipped.
        /// While the flag is off, as during the whole Scroll handler, it returns without any of
        /// this.
        /// </summary>
        protected override void OnMaximumChanged(double in_dbOldMaximum, double in_dbNewMaximum)
        {
            try
            {
                if (!this.IsEnableOnMaximumChanged)
                {
                    return;
                }

                double dbOldMaximum = in_dbOldMaximum;
                double dbNewMaximum = in_dbNewMaximum;

                if (dbNewMaximum < this.MinMaximum)
                {
                    this.IsEnableOnMaximumChanged = false;

                    // 最小値以下にならないようにする。
                    dbNewMaximum = this.Maximum = this.MinMaximum;

                    this.IsEnableOnMaximumChanged = true;
                }

                if (this.MaxMaximum < dbNewMaximum)
                {
                    this.IsEnableOnMaximumChanged = false;

                    dbNewMaximum = this.Maximum = this.MaxMaximum;

                    this.IsEnableOnMaximumChanged = true;
                }

                double dbNewMax;
                // Restores the margin above a Value that ended up on the new Maximum; clearing the
                // flag stops this assignment from running these checks again.
                if ((this.Value == this.Maximum) && (this.Maximum < this.MaxMaximum))
                {
                    dbNewMax = this.Maximum + MaximumMargin;

                    if (dbNewMax > this.MaxMaximum)
                    {
                        dbNewMax = this.MaxMaximum;
                    }

                    this.IsEnableOnMaximumChanged = false;

                    this.Maximum = dbNewMax;

                    this.IsEnableOnMaximumChanged = true;
                }

                if (dbOldMaximum == dbNewMaximum)
                {
                    return;
                }

                base.OnMaximumChanged(dbOldMaximum, dbNewMaximum);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 画面上の移動可能範囲の最大値。
        /// </summary>
        public double MaxMaximum
        {
            get { return (double)GetValue(MaxMaximumProperty); }
            set { SetValue(MaxMaximumProperty, value); }
        }

        /// <summary>
        /// MaxMaximumプロパティ変更による直接呼出しを禁止する目的で、
        /// 静的呼出し専用にする。
        /// 非staticメソッドにすると、
        /// 　・直接のメソッド呼出しで、アサーションを回避可能になる。
        /// 　・２引数あるDependencyPropertyにSetValueしてしまうのは致命的。
        /// しかも回避不能＋例外スローを確認するまで気づかず。
        /// </summary>
        /// <param name="in_object">DependencyObject。</param>
        /// <param name="in_e">イベントデータ。</param>
        private static void OnMaxMaximumChanged(DependencyObject in_object,
                                                DependencyPropertyChangedEventArgs in_e)
        {
            try
            {
                MAScrollBar mas = in_object as MAScrollBar;
                if (mas == null)
                {
                    throw new Exception();
                }

                if (!mas.IsEnableOnMaxMaximumChanged)
                {
                    return;
                }

                double dbOldMaxMaximum = (double)in_e.OldValue;
                double dbNewMaxMaximum = (double)in_e.NewValue;

                // Example: with MinMaximum 4, setting MaxMaximum to 2 yields 4.
                if (dbNewMaxMaximum < mas.MinMaximum)
                {
                    mas.IsEnableOnMaxMaximumChanged = false;

                    // 最小値以下にならないようにする。
                    dbNewMaxMaximum = mas.MaxMaximum = mas.MinMaximum;

                    mas.IsEnableOnMaxMaximumChanged = true;
                }

                // A lower MaxMaximum pulls Maximum down to it, and OnMaximumChanged then clamps
                // against the new bound.
                if (dbNewMaxMaximum < mas.Maximum)
                {
                    mas.Maximum = dbNewMaxMaximum;
                }

                // Unlike the MinMaximum callback, this one calls the hook even when the value did
                // not change.
                mas.OnMaxMaximumChanged(dbOldMaxMaximum, dbNewMaxMaximum);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// あらかじめ用意しておく。
        /// </summary>
        /// <param name="in_dbOldMaxMaximum">変更前のスクロールバー最大値。</param>
        /// <param name="in_dbNewMaxMaximum">変更後のスクロールバー最大値。</param>
        protected virtual void OnMaxMaximumChanged(double in_dbOldMaxMaximum, double in_dbNewMaxMaximum)
        {
        }

        #endregion

        public MAScrollBar() : base()
        {
            this.IsEnableOnMinMaximumChanged = true;
            this.IsEnableOnMaximumChanged = true;
            this.IsEnableOnMaxMaximumChanged = true;

            this.OldValue_Backup = 0.0d;
            this.IsThumbScroll = false;

            // Scrollイベントをハンドルするようにする。
            this.Scroll += new ScrollEventHandler(this.MAScrollBar_Scroll);
        }

        protected override void OnValueChanged(double in_dbOldValue, double in_dbNewValue)
        {
            try
            {
                // Recorded on every change so the Scroll handler can compare Value against the
                // value before the step.
                this.OldValue_Backup = in_dbOldValue;

                // During a thumb drag Maximum is left alone; the Scroll handler recomputes it when
                // the drag ends.
                if (!this.IsThumbScroll)
                {
                    UpdateMaximum();
                }

                base.OnValueChanged(in_dbOldValue, in_dbNewValue);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Recomputes Maximum from Value. On Maximum with room left, it grows by the margin; below
        /// MinMaximum, it is set to MinMaximum; inside [MinMaximum, MaxMaximum), it becomes Value
        /// plus the margin, capped at MaxMaximum, which can also shrink it. Example: MinMaximum 4,
        /// MaxMaximum 10, Maximum 9 and Value 7 give Maximum 7.00001, while Value 3 gives 4. A
        /// Value at or above MaxMaximum but off Maximum leaves Maximum unchanged.
        /// </summary>
        private void UpdateMaximum()
        {
            try
            {
                if (this.Value == this.Maximum)
                {
                    if (this.Maximum < this.MaxMaximum)
                    {
                        double dbNewMax = this.Maximum + MaximumMargin;

                        if (dbNewMax > this.MaxMaximum)
                        {
                            dbNewMax = this.MaxMaximum;
                        }

                        this.Maximum = dbNewMax;
                    }
                }
                else if (this.Value < this.MinMaximum)
                {
                    this.Maximum = this.MinMaximum;
                }
                else if ((this.Value >= this.MinMaximum) && (this.Value < this.MaxMaximum))
                {
                    double dbNewMax = this.Value + MaximumMargin;

                    if (dbNewMax > this.MaxMaximum)
                    {
                        dbNewMax = this.MaxMaximum;
                    }

                    this.Maximum = dbNewMax;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Scrollイベントをハンドルするメソッド。
        /// </summary>
        /// <param name="in_sender">イベント送信者。</param>
        /// <param name="in_e">イベントデータ。</param>
        private void MAScrollBar_Scroll(object in_sender, ScrollEventArgs in_e)
        {
            try
            {
                // Maximum assignments below bypass OnMaximumChanged's clamping and base
                // notification, so each branch caps at MaxMaximum itself; the finally block turns
                // the check back on.
                this.IsEnableOnMaximumChanged = false;

                switch (in_e.ScrollEventType)
                {
                    // マウスドラッグによりスライダを移動したとき。
                    case (ScrollEventType.ThumbTrack):
                        this.IsThumbScroll = true;
                        break;

                    // 小カーソルキー ← → や ↑ ↓ によりスライダを移動したとき
                    case (ScrollEventType.SmallIncrement):
                        // A step cut short by Maximum is completed by widening Maximum past the
                        // intended target. Example: old value 5, SmallChange 1 and Maximum 5.00001
                        // leave Value at 5.00001; Maximum becomes 6.00001 and Value becomes 6.
                        if (this.Value < (this.OldValue_Backup + this.SmallChange))
                        {
                            if (this.Value < this.MaxMaximum)
                            {
                                this.Maximum = this.OldValue_Backup + this.SmallChange + MaximumMargin;

                                if (this.Maximum > this.MaxMaximum)
                                {
                                    this.Maximum = this.MaxMaximum;
                                }

                                this.Value = this.Maximum - MaximumMargin;
                            }
                        }
                        else if (this.Value == this.Maximum)
                        {
                            if (this.Value < this.MaxMaximum)
                            {
                                this.Maximum = this.Value + MaximumMargin;

                                if (this.Maximum > this.MaxMaximum)
                                {
                                    this.Maximum = this.MaxMaximum;
                                }
                            }
                        }
                        break;

                    // 大カーソルキー Page Up/Down によりスライダを移動したとき
                    case (ScrollEventType.LargeIncrement):
                        // Same handling as SmallIncrement, using LargeChange as the step.
                        if (this.Value < (this.OldValue_Backup + this.LargeChange))
                        {
                            if (this.Value < this.MaxMaximum)
                            {
                                this.Maximum = this.OldValue_Backup + this.LargeChange + MaximumMargin;

                                if (this.Maximum > this.MaxMaximum)
                                {
                                    this.Maximum = this.MaxMaximum;
                                }

                                this.Value = this.Maximum - MaximumMargin;
                            }
                        }
                        else if (this.Value == this.Maximum)
                        {
                            if (this.Value < this.MaxMaximum)
                            {
                                this.Maximum = this.Value + MaximumMargin;

                                if (this.Maximum > this.MaxMaximum)
                                {
                                    this.Maximum = this.MaxMaximum;
                                }
                            }
                        }
                        break;

                    // 上記以外の原因でスライダを移動したとき。
                    // マウスドラッグ終了時や、
                    // レールの空白部をクリックした/小大カーソルキー Home/End により移動したときなど。
                    case (ScrollEventType.EndScroll):
                    case (ScrollEventType.First):
                    case (ScrollEventType.LargeDecrement):
                    case (ScrollEventType.Last):
                    case (ScrollEventType.SmallDecrement):
                    case (ScrollEventType.ThumbPosition):
                        // Any move that is not a drag, including the end of a drag, clears the
                        // drag flag and recomputes Maximum from the final Value.
                        this.IsThumbScroll = false;
                        UpdateMaximum();
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                this.IsEnableOnMaximumChanged = true;
            }
        }

        /// <summary>
        /// Clamps the input into [Minimum, MaxMaximum], widens Maximum first so Value is not
        /// limited by the current Maximum, then recomputes Maximum. Example: Minimum 0, MaxMaximum
        /// 10, Maximum 3 and input 15 become 10. Maximum is set to 10.00001 and clamped back to 10
        /// by OnMaximumChanged, Value becomes 10, and UpdateMaximum leaves Maximum at 10.
        /// </summary>
        public void ForceSetValue(double in_dbValue)
        {
            try
            {
                if (in_dbValue < this.Minimum)
                {
                    in_dbValue = this.Minimum;
                }

                if (in_dbValue > this.MaxMaximum)
                {
                    in_dbValue = this.MaxMaximum;
                }

                if (this.Maximum < in_dbValue)
                {
                    this.Maximum = in_dbValue + MaximumMargin;
                }

                this.Value = in_dbValue;

                UpdateMaximum();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
    }
}
