/*
 * Manual-operation panel for one servo axis. It checks the motion values typed into its text boxes
 * and sends jog, step, absolute-position, homing and offset commands through the CFunctionManager
 * singleton. The constructor builds a CAxisInfo from the cloned servo definition, binds it as the
 * tab control's DataContext, fills every text box from the definition's manual-operation
 * parameters and validates each tab once. Each tab has one CheckValue_* method per field, which
 * paints its box red and returns true on error, plus a CheckChildrenValue_* method that totals
 * them; the drive handlers refuse to send anything while that total reports an error. After
 * Loaded, each MonitorRequest refreshes a position counter kept relative to CurrentValueOrigin,
 * which any counter-clear button resets. Step, ABS and homing handlers load their parameters first
 * and then write an axis signal off and on, while JOG holds StopMonitorThread true from mouse
 * press until release.
 */
using MAWorks.Data;
using MAWorks.Function;
using MAWorks.Function.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MAWorks.Presentation.MainArea.ManualTab
{
    /// <summary>
    /// AxisOperation.xaml の相互作用ロジック
    /// </summary>
    public partial class AxisOperation : UserControl
    {

        #region デバッグ用

        /// <summary>
        /// 開始点に戻す速度 下限値
        /// </summary>
        static readonly decimal ReturnOriSpeed_Min = 0.001M;
        /// <summary>
        /// 開始点に戻す速度 上限値
        /// </summary>
        static readonly decimal ReturnOriSpeed_Max = 2147483.647M;

        /// <summary>
        /// 基準点復帰 再接近速度 下限値
        /// </summary>
        static readonly decimal ApproachSpeed_Min = 0.001M;
        /// <summary>
        /// 基準点復帰 再接近速度 上限値
        /// </summary>
        static readonly decimal ApproachSpeed_Max = 2147483.647M;

        /// <summary>
        /// クリープ速度 下限値
        /// </summary>
        static readonly decimal CreepRate_Min = 0.001M;
        /// <summary>
        /// クリープ速度 上限値
        /// </summary>
        static readonly decimal CreepRate_Max = 2147483.647M;

        /// <summary>
        /// 基準点復帰 最終移動量 下限値
        /// </summary>
        static readonly decimal FinalDistance_Min = -2147483.648M;
        /// <summary>
        /// 基準点復帰 最終移動量 上限値
        /// </summary>
        static readonly decimal FinalDistance_Max = 2147483.647M;

        /// <summary>
        /// [JOG/STEPP/STEPM/ABS] 指令速度＋方向 下限値
        /// ＊[回転指令単位/sec]
        /// </summary>
        static readonly decimal CmdSpeed_Min = CCommonDef.Servo_CommandSpeed_Min;
        /// <summary>
        /// [JOG/STEPP/STEPM/ABS] 指令速度＋方向 上限値
        /// ＊[回転指令単位/sec]
        /// </summary>
        static readonly decimal CmdSpeed_Max = CCommonDef.Servo_CommandSpeed_Max;

        /// <summary>
        /// [STEPP/STEPM] [単発送り] 移動量 下限値
        /// ＊[回転指令単位/sec]
        /// </summary>
        static readonly decimal Movement_Min = 0.001M;
        /// <summary>
        /// [STEPP/STEPM] [単発送り] 移動量 上限値
        /// ＊[回転指令単位/sec]
        /// </summary>
        static readonly decimal Movement_Max = 2147483.647M;

        /// <summary>
        /// [ABS] 位置データ 下限値
        /// </summary>
        static readonly decimal Position_Min = -2147483.647M;
        /// <summary>
        /// [ABS] 位置データ 上限値
        /// </summary>
        static readonly decimal Position_Max = 2147483.647M;

        /// <summary>
        /// [ORI] オフセット値 下限値
        /// </summary>
        static readonly decimal Offset_Min = -2147483.647M;
        /// <summary>
        /// [ORI] オフセット値 上限値
        /// </summary>
        static readonly decimal Offset_Max = 2147483.647M;

        #endregion デバッグ用

        #region 軸情報

        /// <summary>
        /// 軸情報クラス
        /// </summary>
        private class CAxisInfo
        {
            /// <summary>
            /// 軸情報クラス
            /// </summary>
            /// <param name="in_unitDef">軸定義情報</param>
            public CAxisInfo(CServoUnitDef in_unitDef)
            {
                // Every derived property below reads through ServoUnitDef, so the null test must
                // come before anything else. PARAM_ERR is reported through
                // CMAException.ThrowMAException.
                if (in_unitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // From here on AxisNo, UnitName, CommandUnit, AccUnit, the acceleration values and
                // the stroke limits all read live from this one definition object rather than from
                // copies.
                this.ServoUnitDef = in_unitDef;
                // _IsABS starts with no value and is written only inside the IsABS getter.
                this._IsABS = null;


                // CommandUnit reads through ServoUnitDef, so these display strings can only be
                // built after the assignment above. SpeedUnitText wraps the same unit string in
                // the UNIT_PER_SEC resource format.
                this.CommandUnitText = CCommon.GetCommandUnitString(this.CommandUnit);
                this.SpeedUnitText = String.Format(MAWorks.Resources.YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(this.CommandUnit));
                // The acceleration unit decides which values are shown. With sec, the acceleration
                // and deceleration times are shown to 2 places with a seconds unit. With
                // CommandUnit_per_secX2, the rates are shown to 3 places and the unit text embeds
                // the command unit. Any other AccUnit value leaves all five display strings null.
                switch (this.AccUnit)
                {
                    case AccelerationUnits.sec:
                        this.AccLabelText = MAWorks.Resources.YeResource.GetString("ACCTIME");
                        this.AccelerationText = CCommon.DecimalToString(this.AccTime,2);
                        this.DecLabeText = MAWorks.Resources.YeResource.GetString("DECTIME");
                        this.DecelerationText = CCommon.DecimalToString(this.DecTime, 2);
                        this.AccDecUnitText = MAWorks.Resources.YeResource.GetString("UNIT_SEC");
                        break;
                    case AccelerationUnits.CommandUnit_per_secX2:

                        // This branch uses the rate properties Acceleration and Deceleration
                        // instead of AccTime and DecTime, so the labels, the values and the unit
                        // text change together.
                        this.AccLabelText = MAWorks.Resources.YeResource.GetString("ACC");
                        this.AccelerationText = CCommon.DecimalToString(this.Acceleration, 3);
                        this.DecLabeText = MAWorks.Resources.YeResource.GetString("DEC");
                        this.DecelerationText = CCommon.DecimalToString(this.Deceleration, 3);
                        this.AccDecUnitText = String.Format(MAWorks.Resources.YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(this.CommandUnit));
                        break;
                }


                // The maximum is fetched once, keyed by station number, and cached.
                // CheckValue_MachineSideMaxSpeed compares against this cached copy, so a later
                // change on the machine side is not seen until SetServoUnitDef builds a new
                // CAxisInfo.
                this.MachineSideMaxSpeed = CFunctionManager.GetInstance().GetMachineSideMaxSpeed(this.ServoUnitDef.StationNo);

                return;
            }

            /// <summary>
            /// サーボユニット定義情報
            /// </summary>
            public CServoUnitDef ServoUnitDef { get; private set; }

            /// <summary>
            /// ABS or INC
            /// </summary>
            private bool? _IsABS;
            /// <summary>
            /// Unlike the other properties, every read runs a live EncoderType monitor query for
            /// this axis and does not reuse the cached _IsABS; the field only carries the latest
            /// result to the return. A null table or no rows gives false, a Value of 0 gives false,
            /// and any other value gives true.
            /// </summary>
            public bool IsABS
            {
                get
                {
                    try
                    {
                        // The monitor call takes a list of axis-number strings; only this axis's
                        // number is passed, and only the first returned row is read.
                        System.Data.DataTable data = CFunctionManager.GetInstance().GetMonitorData(Function.Define.GetMonitorIds.EncoderType, new System.Collections.Generic.List<string> { this.AxisNo.ToString() });
                        if (data == null || data.Rows.Count <= 0)
                        {
                            this._IsABS = false;
                        }
                        else
                        {
                            // The cell is unboxed directly to UInt32, so the column must hold
                            // exactly that type. A boxed value of any other numeric type throws
                            // InvalidCastException and lands in the catch.
                            this._IsABS = (UInt32)data.Rows[0]["Value"] == 0 ? false : true;
                        }
                    }
                    catch (Exception ex)
                    {
                        CMAException.ThrowException(ex);
                    }

                    return this._IsABS.Value;
                }
            }

            /// <summary>
            /// 軸番号
            /// </summary>
            public Int32 AxisNo
            {
                get
                {
                    // The station number serves as the axis number. It keys every monitor query in
                    // this panel and is cast to UInt32 for every SetAxisCtrl_OnOrOff call.
                    return this.ServoUnitDef.StationNo;
                }
            }

            /// <summary>
            /// ユニット名
            /// </summary>
            public string UnitName
            {
                get
                {
                    // The unit name, not the axis number, identifies the axis in the
                    // parameter-loading calls SetJOG, SetSTEP_P, SetSTEP_N, SetABS, SetHOME and
                    // SetHomeOffset.
                    return this.ServoUnitDef.UnitName;
                }
            }

            /// <summary>
            /// 指令単位
            /// </summary>
            public CommandUnits CommandUnit
            {
                get
                {
                    return this.ServoUnitDef.CommandUnit;
                }
            }

            /// <summary>
            /// 指令単位 表示用文字列
            /// </summary>
            public string CommandUnitText { get; set; }

            /// <summary>
            /// 指令速度 表示用文字列
            /// </summary>
            public string SpeedUnitText { get; set; }


            /// <summary>
            /// 加減速度単位
            /// </summary>
            public AccelerationUnits AccUnit
            {
                get
                {
                    return this.ServoUnitDef.AccelerationUnit;
                }
            }

            /// <summary>
            /// 加減速度単位 表示用文字列
            /// </summary>
            public string AccDecUnitText { get; set; }

            /// <summary>
            /// 加速時のカーブ [回転指令単位/sec^2]
            /// </summary>
            public decimal Acceleration
            {
                get
                {
                    return this.ServoUnitDef.Acceleration;
                }
            }

            /// <summary>
            /// Acceleration time is shown by the constructor only when AccUnit is sec; for the
            /// per-second-squared unit, Acceleration is shown instead.
            /// </summary>
            public decimal AccTime
            {
                get
                {
                    return this.ServoUnitDef.AccTime;
                }
            }

            /// <summary>
            /// 加速時のカーブ [回転指令単位/sec^2] ラベル
            /// </summary>
            public string AccLabelText { get; set; }

            /// <summary>
            /// 加速時のカーブ [回転指令単位/sec^2] 表示値
            /// </summary>
            public string AccelerationText { get; set; }

            /// <summary>
            /// 減速時のカーブ [回転指令単位/sec^2]
            /// </summary>
            public decimal Deceleration
            {
                get
                {
                    return this.ServoUnitDef.Deceleration;
                }
            }

            /// <summary>
            /// Deceleration time is used the same way as AccTime: it is displayed only when AccUnit
            /// is sec.
            /// </summary>
            public decimal DecTime
            {
                get
                {
                    return this.ServoUnitDef.DecTime;
                }
            }

            /// <summary>
            /// 減速時のカーブ [回転指令単位/sec^2] ラベル
            /// </summary>
            public string DecLabeText { get; set; }

            /// <summary>
            /// 減速時のカーブ [回転指令単位/sec^2] 表示値
            /// </summary>
            public string DecelerationText { get; set; }

            /// <summary>
            /// マシン側最大速度
            /// マシン側で指定できない場合は 0
            /// </summary>
            public decimal MachineSideMaxSpeed { get; set; }

            /// <summary>
            /// ストローク上限値
            /// </summary>
            public decimal StrokeH
            {
                // This upper stroke limit and StrokeL below bound the ABS target position in
                // CheckValue_Position_ABS, on top of the fixed Position_Min..Position_Max range.
                get
                {
                    return this.ServoUnitDef.PStroke;
                }
            }

            /// <summary>
            /// ストローク下限値
            /// </summary>
            public decimal StrokeL
            {
                get
                {
                    return this.ServoUnitDef.NStroke;
                }
            }
        }
        #endregion 軸情報

        /// <summary>
        /// Set on the first Loaded so the MonitorRequest handler is attached only once. WPF can
        /// raise Loaded again each time the control is put back into the visual tree.
        /// </summary>
        private bool IsExecLoadedInit;

        /// <summary>
        /// 軸情報クラス
        /// </summary>
        private CAxisInfo AxisInfo;

        /// <summary>
        /// 現在値(原点値)
        /// </summary>
        private decimal CurrentValueOrigin;

        /// <summary>
        /// [JOG] 指令速度上限 背景色
        /// </summary>
        private Brush BackgroundBrush_CmdSpeed_JOG;

        /// <summary>
        /// [STEPP] 移動量上限 背景色
        /// </summary>
        private Brush BackgroundBrush_Movement_STEPP;
        /// <summary>
        /// [STEPP] 指令速度上限 背景色
        /// </summary>
        private Brush BackgroundBrush_CmdSpeed_STEPP;

        /// <summary>
        /// [STEPM] 移動量上限 背景色
        /// </summary>
        private Brush BackgroundBrush_Movement_STEPM;
        /// <summary>
        /// [STEPM] 指令速度上限 背景色
        /// </summary>
        private Brush BackgroundBrush_CmdSpeed_STEPM;

        /// <summary>
        /// [ABS] 位置データ 背景色
        /// </summary>
        private Brush BackgroundBrush_Position_ABS;
        /// <summary>
        /// [ABS] 指令速度上限 背景色
        /// </summary>
        private Brush BackgroundBrush_CmdSpeed_ABS;

        /// <summary>
        /// [HOME] 初期表示位置に戻す速度 背景色
        /// </summary>
        private Brush BackgroundBrush_ReturnOriSpeed;
        /// <summary>
        /// [HOME] 基準点復帰 再接近速度 背景色
        /// </summary>
        private Brush BackgroundBrush_ApproachSpeed;
        /// <summary>
        /// [HOME] クリープ速度 背景色
        /// </summary>
        private Brush BackgroundBrush_CreepRate;
        /// <summary>
        /// [HOME] 基準点復帰 最終移動量 背景色
        /// </summary>
        private Brush BackgroundBrush_FinalDistance;

        /// <summary>
        /// [ORI] オフセット値 背景色
        /// </summary>
        private Brush BackgroundBrush_Offset;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ServoUnitDef">サーボユニット定義情報</param>
        public AxisOperation(CServoUnitDef in_ServoUnitDef)
        {
            // InitializeComponent must run first so that the named controls used below exist.
            InitializeComponent();

            // AxisInfo stays null if SetServoUnitDef fails before assigning it, and every handler
            // then returns early on its null test.
            this.IsExecLoadedInit = false;
            this.AxisInfo = null;
            // Appending the station number to both radio group names keeps the direction buttons
            // of panels for different axes from unchecking each other when they share a window.
            this.uiRadioButton_Normal.GroupName += in_ServoUnitDef.StationNo.ToString();
            this.uiRadioButton_Reverse.GroupName += in_ServoUnitDef.StationNo.ToString();

            // The definition is passed as the result of Clone(true). If the as cast gives null,
            // the CAxisInfo constructor's null test reports PARAM_ERR.
            SetServoUnitDef(in_ServoUnitDef.Clone(true) as CServoUnitDef);
        }

        private void SetServoUnitDef(CServoUnitDef in_ServoUnitDef)
        {
            try
            {
                // Setting -1 leaves no tab selected while the fields are filled, and
                // uiOperationTab_SelectionChanged returns early for that value. Selecting index 0
                // at the end then raises it with a valid index.
                this.uiOperationTab.SelectedIndex = -1;
                // AxisInfo is replaced before DataContext is set, so the tab's bindings pick up
                // the new object. From this point the handlers' AxisInfo null tests pass.
                this.AxisInfo = new CAxisInfo(in_ServoUnitDef);
                this.uiOperationTab.DataContext = this.AxisInfo;

                // The counter text starts at 0.000. The first monitor refresh replaces it with
                // position minus CurrentValueOrigin, which is 0 until a clear button is pressed,
                // so the raw position is shown at first.
                this.uiTextBox_Counter.Text = CCommon.DecimalToString(0, 3);
                //JOG//
                this.uiTextBox_CmdSpeed_JOG.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.JOGSpeed, 3);
                //STEPP//
                this.uiTextBox_Movement_STEPP.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.STEPDistance_P, 3);
                // STEPP and STEPM take the same STEPSpeed but separate distances, STEPDistance_P
                // and STEPDistance_N.
                this.uiTextBox_CmdSpeed_STEPP.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.STEPSpeed, 3);
                // The return-to-stop buttons start disabled. Only a drive click that reaches its
                // signal writes enables the button on its own tab.
                this.uiButton_ReturnPreStopPos_STEPP.IsEnabled = false;
                //STEPM//
                this.uiTextBox_Movement_STEPM.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.STEPDistance_N, 3);
                this.uiTextBox_CmdSpeed_STEPM.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.STEPSpeed, 3);
                this.uiButton_ReturnPreStopPos_STEPM.IsEnabled = false;
                //ABS//
                this.uiTextBox_Position_ABS.Text = CCommon.DecimalToString(0, 3);
                // ABS starts from the definition's OrderSpeed rather than a manual-operation
                // speed, and its target position starts at 0.
                this.uiTextBox_CmdSpeed_ABS.Text = CCommon.DecimalToString(in_ServoUnitDef.OrderSpeed, 3);
                this.uiButton_ReturnPreStopPos_ABS.IsEnabled = false;
                //HOME//
                this.uiComboBox_ReturnOriType.BeginInit();
                {
                    // Three homing types are offered. Each is a TextBlock with text from resources
                    // and a Tag holding the HomingType value, and uiButton_Drive_HOME_Click reads
                    // the type back from that Tag.
                    TextBlock item_1 = new TextBlock();
                    item_1.Text = MAWorks.Resources.YeResource.GetString("WMM_HM_DEC_C");
                    item_1.Tag = MAWorks.Function.Define.HomingType.DEC_C;
                    this.uiComboBox_ReturnOriType.Items.Add(item_1);

                    TextBlock item_2 = new TextBlock();
                    item_2.Text = MAWorks.Resources.YeResource.GetString("WMM_HM_OT_C");
                    item_2.Tag = MAWorks.Function.Define.HomingType.OT_C;
                    this.uiComboBox_ReturnOriType.Items.Add(item_2);

                    TextBlock item_3 = new TextBlock();
                    item_3.Text = MAWorks.Resources.YeResource.GetString("WMM_HM_RT_C");
                    item_3.Tag = MAWorks.Function.Define.HomingType.C;
                    this.uiComboBox_ReturnOriType.Items.Add(item_3);

                    // With SelectedValuePath set to Tag, assigning SelectedValue selects the item
                    // whose Tag equals the stored HomingType. If no Tag matches, nothing is
                    // selected and the HOME drive handler returns without sending.
                    this.uiComboBox_ReturnOriType.SelectedValuePath = "Tag";
                    this.uiComboBox_ReturnOriType.SelectedValue = in_ServoUnitDef.ManualOperationParam.HomingType;
                }
                // EndInit closes the batch of changes opened by BeginInit before the items were
                // added.
                this.uiComboBox_ReturnOriType.EndInit();
                // Only Normal and Reverse are mapped. Any other stored direction leaves both radio
                // buttons unchecked, and the HOME drive handler then returns at its direction
                // test.
                if (in_ServoUnitDef.ManualOperationParam.HomingDirection == Function.Define.HomingDirection.Normal)
                {
                    this.uiRadioButton_Normal.IsChecked = true;
                }
                else if (in_ServoUnitDef.ManualOperationParam.HomingDirection == Function.Define.HomingDirection.Reverse)
                {
                    this.uiRadioButton_Reverse.IsChecked = true;
                }
                // The four homing values are shown to 3 places here and are checked just below by
                // CheckChildrenValue_HOME against their own limits.
                this.uiTextBox_ReturnOriSpeed.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.HomingSpeed, 3);
                this.uiTextBox_ApproachSpeed.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.ApproachSpeed, 3);
                this.uiTextBox_CreepRate.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.CreepSpeed, 3);
                this.uiTextBox_FinalDistance.Text = CCommon.DecimalToString(in_ServoUnitDef.ManualOperationParam.HomingDistance, 3);
                //ORI//
                this.uiTextBox_Offset.Text = CCommon.DecimalToString(0, 3);
                // The ORI tab is enabled only while the encoder query behind IsABS reports a
                // non-zero value. Each visible monitor refresh evaluates this again.
                this.uiOperationTabContent_ORI.IsEnabled = this.AxisInfo.IsABS;

                // Each tab is validated once, so a stored value outside its range is red before
                // the user sees it. The first call of each check also records that box's normal
                // background, and valid text is rewritten in 3-place form.
                this.CheckChildrenValue_JOG();
                this.CheckChildrenValue_STEPP();
                this.CheckChildrenValue_STEPM();
                this.CheckChildrenValue_ABS();
                this.CheckChildrenValue_HOME();
                this.CheckChildrenValue_ORI();

                // Selecting the first tab raises SelectionChanged with a valid index, which
                // disables all three return-to-stop buttons again.
                this.uiOperationTab.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void AxisOperation_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Later Loaded events stop here, so MonitorRequest never gets a second copy of the
                // same handler.
                if (this.IsExecLoadedInit)
                {
                    return;
                }

                this.IsExecLoadedInit = true;

                // From here on, every MonitorRequest raised by the function manager calls
                // AxisOperation_MonitorRequest on this panel.
                CFunctionManager.GetInstance().MonitorRequest += AxisOperation_MonitorRequest;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void AxisOperation_MonitorRequest()
        {
            try
            {
                // AxisInfo is null only when building it in SetServoUnitDef failed.
                if (this.AxisInfo == null)
                {
                    return;
                }

                // Hidden panels skip the monitor query entirely, so a request costs a query only
                // for panels that are visible.
                if (!this.IsVisible)
                {
                    return;
                }

                //現在値
                System.Data.DataTable data = CFunctionManager.GetInstance().GetMonitorData(Function.Define.GetMonitorIds.AxisStatus, new System.Collections.Generic.List<string> { this.AxisInfo.AxisNo.ToString() });
                // With a null table or no rows the counter keeps its last text, and the ORI enable
                // state is not re-evaluated on this pass.
                if (data == null || data.Rows.Count <= 0)
                {
                    return;
                }

                // Position is unboxed directly to decimal, so the AxisStatus table must supply
                // that column as a decimal.
                decimal CurrentValue = (decimal)data.Rows[0]["Position"];

                //現在値表示
                UpdateCurrentValueCounter(CurrentValue);

                // IsABS runs its own EncoderType query, so each visible refresh makes two monitor
                // queries for this axis.
                this.uiOperationTabContent_ORI.IsEnabled = this.AxisInfo.IsABS;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Takes the axis's current position as the new zero. For example, a position of 125.500
        /// becomes CurrentValueOrigin and the counter shows 0.000; a later reading of 130.000 then
        /// shows 4.500. The panel is not required to be visible here.
        /// </summary>
        private void ClearCurrentValueCounter()
        {
            try
            {
                if (this.AxisInfo == null)
                {
                    return;
                }

                //現在値
                System.Data.DataTable data = CFunctionManager.GetInstance().GetMonitorData(Function.Define.GetMonitorIds.AxisStatus, new System.Collections.Generic.List<string> { this.AxisInfo.AxisNo.ToString() });
                // With no monitor row, the origin is left unchanged, so the clear has no visible
                // effect.
                if (data == null || data.Rows.Count <= 0)
                {
                    return;
                }

                // CurrentValueOrigin is shared by the monitor refresh and all five clear buttons.
                // Changing it shifts the counter for every tab at once.
                this.CurrentValueOrigin = (decimal)data.Rows[0]["Position"];

                //現在値表示
                UpdateCurrentValueCounter(this.CurrentValueOrigin);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void UpdateCurrentValueCounter(decimal in_dcCurrentValue)
        {
            try
            {
                // The counter is the signed difference from the stored origin. For example, a
                // position of -2.000 with an origin of 3.000 displays -5.000.
                decimal counter = in_dcCurrentValue - this.CurrentValueOrigin;
                this.uiTextBox_Counter.Text = CCommon.DecimalToString(counter, 3);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiOperationTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // An index of -1 comes from SetServoUnitDef clearing the selection; returning here
                // leaves the buttons as they were set there.
                if (this.uiOperationTab.SelectedIndex < 0)
                {
                    return;
                }

                // Switching tabs disables all three return-to-stop buttons, so return to the stop
                // position is offered only after a drive on the tab currently shown.
                this.uiButton_ReturnPreStopPos_STEPP.IsEnabled = false;
                this.uiButton_ReturnPreStopPos_STEPM.IsEnabled = false;
                this.uiButton_ReturnPreStopPos_ABS.IsEnabled = false;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #region ◎イベント | 共通

        /// <summary>
        /// 計算機クリアボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_CounterClear_JOG_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All five counter-clear handlers call this one method and share one
                // CurrentValueOrigin, so clearing on any tab resets the counter for every tab.
                this.ClearCurrentValueCounter();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | 共通

        //52p_34//
        #region ◎イベント | JOG

        /// <summary>
        /// 順転ボタンの左クリック押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_NormalRot_JOG_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press and release work as a pair. The press sets StopMonitorThread and starts the
            // jog; the release writes the signal off and clears StopMonitorThread in its finally
            // block.
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // CheckChildrenValue_JOG returns true when a field is invalid, so the press is
                // refused, the speed box stays red and StopMonitorThread is never set.
                if (this.CheckChildrenValue_JOG())
                {
                    return;
                }

                decimal CmdSpeed;
                // The text was already parsed and range-checked inside the validation. Parsing
                // again here only obtains the number to send.
                if (!CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_JOG.Text, 3, out CmdSpeed))
                {
                    return;
                }

                // The flag is set before SetJOG and stays true while the button is held, until the
                // release handler's finally clears it.
                CFunctionManager.GetInstance().StopMonitorThread = true;

                // The forward jog passes SIGSVI_PMOVn with the unit name and speed. The reverse
                // press follows the same steps with SIGSVI_NMOVn.
                CFunctionManager.GetInstance().SetJOG("SIGSVI_PMOVn", info.UnitName, CmdSpeed);
            }
            catch (Exception ex)
            {
                // A press that fails after setting the flag clears it here, so a failed start does
                // not leave StopMonitorThread set.
                CFunctionManager.GetInstance().StopMonitorThread = false;
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 順転ボタンの左クリック解放イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_NormalRot_JOG_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                if (this.CheckChildrenValue_JOG())
                {
                    return;
                }

                // Writing false to the same signal name the press passed ends the forward jog.
                // This call identifies the axis by number, while SetJOG used the unit name.
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_PMOVn", (UInt32)info.AxisNo, false);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // A return from inside try still passes through finally, so every way out of the
                // release handler clears StopMonitorThread, including the early returns.
                CFunctionManager.GetInstance().StopMonitorThread = false;
            }
        }

        /// <summary>
        /// 逆転ボタンの左クリック押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_ReverseRot_JOG_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the forward press using SIGSVI_NMOVn. The reverse release must write off
            // that same name so each release undoes its own press.
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                if (this.CheckChildrenValue_JOG())
                {
                    return;
                }

                decimal CmdSpeed;
                if (!CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_JOG.Text, 3, out CmdSpeed))
                {
                    return;
                }

                // As with the forward press, the flag stays set until the matching release
                // handler's finally clears it.
                CFunctionManager.GetInstance().StopMonitorThread = true;

                CFunctionManager.GetInstance().SetJOG("SIGSVI_NMOVn", info.UnitName, CmdSpeed);
            }
            catch (Exception ex)
            {
                CFunctionManager.GetInstance().StopMonitorThread = false;
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 逆転ボタンの左クリック解放イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_ReverseRot_JOG_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                if (this.CheckChildrenValue_JOG())
                {
                    return;
                }

                // Ends the reverse jog by writing false to the signal its press used, identified
                // here by axis number.
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_NMOVn", (UInt32)info.AxisNo, false);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Clears the flag on every path out of this handler, early returns included.
                CFunctionManager.GetInstance().StopMonitorThread = false;
            }
        }

        #endregion ◎イベント | JOG

        //53p_35//
        #region ◎イベント | STEPP

        /// <summary>
        /// 計算機クリアボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_CounterClear_STEPP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClearCurrentValueCounter();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 移動開始ボタンのクリックイベント(正転)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Drive_STEPP_Click(object sender, RoutedEventArgs e)
        {
            // A step starts only when both the distance and the speed pass validation. The
            // parameters go out first, and then the forward move signal is pulsed.
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // Both STEPP fields are checked. A red distance or speed makes this return before
                // anything is sent, and the return-to-stop button stays as it was.
                if (this.CheckChildrenValue_STEPP())
                {
                    return;
                }

                decimal Movement;
                if (!CCommon.TryParseDecimal(this.uiTextBox_Movement_STEPP.Text, 3, out Movement))
                {
                    return;
                }

                decimal CmdSpeed;
                if (!CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_STEPP.Text, 3, out CmdSpeed))
                {
                    return;
                }

                // SetSTEP_P loads speed and distance by unit name. The signal is then written
                // false and then true, in that order, so it passes through an off-to-on change
                // even if an earlier step left it on.
                CFunctionManager.GetInstance().SetSTEP_P(info.UnitName, CmdSpeed, Movement);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_PMOVn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_PMOVn", (UInt32)info.AxisNo, true);

                // Enabled only after the start signal has been written. An exception above skips
                // this line and leaves the button disabled.
                this.uiButton_ReturnPreStopPos_STEPP.IsEnabled = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Stop_STEPP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.AxisInfo == null)
                {
                    return;
                }

                // Validation here only refreshes the red highlighting. Its result is ignored, so a
                // stop is sent even while fields are invalid.
                this.CheckChildrenValue_STEPP();

                // The stop writes the main SIGI_RESET signal, which takes no axis number. The
                // STEPM, ABS and HOME stop buttons write the same signal.
                CFunctionManager.GetInstance().SetMainSignal_On("SIGI_RESET");

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止位置に戻るボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_ReturnPreStopPos_STEPP_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;
            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // Pulses SVI_RPSIGn for this axis, off then on, without loading any parameters
                // first. The STEPM and ABS return buttons send the identical pulse.
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, true);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | STEPP

        //54p_36//
        #region ◎イベント | STEPM

        /// <summary>
        /// 計算機クリアボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_CounterClear_STEPM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClearCurrentValueCounter();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Stop_STEPM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.AxisInfo == null)
                {
                    return;
                }

                // Runs only to refresh the highlighting of the STEPM fields; the stop below is
                // sent whatever the result.
                this.CheckChildrenValue_STEPM();

                CFunctionManager.GetInstance().SetMainSignal_On("SIGI_RESET");

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 移動開始ボタンのクリックイベント(逆転)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Drive_STEPM_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the forward step, but SetSTEP_N and SIGSVI_NMOVn choose the direction.
            // The distance entered is still positive, because Movement_Min applies to both tabs.
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                if (this.CheckChildrenValue_STEPM())
                {
                    return;
                }

                decimal Movement;
                if (!CCommon.TryParseDecimal(this.uiTextBox_Movement_STEPM.Text, 3, out Movement))
                {
                    return;
                }

                decimal CmdSpeed;
                if (!CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_STEPM.Text, 3, out CmdSpeed))
                {
                    return;
                }

                // Parameters first, then the off-to-on pulse. Reversing the order would start the
                // move before the new distance and speed are loaded.
                CFunctionManager.GetInstance().SetSTEP_N(info.UnitName, CmdSpeed, Movement);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_NMOVn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_NMOVn", (UInt32)info.AxisNo, true);

                // Only a drive that reaches its signal writes enables the STEPM return button;
                // switching tabs disables it again.
                this.uiButton_ReturnPreStopPos_STEPM.IsEnabled = true;

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止位置に戻るボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_ReturnPreStopPos_STEPM_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;
            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // Same return pulse as the STEPP and ABS tabs; which tab is shown makes no
                // difference to the signal sent.
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, true);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | STEPM

        //55p_37//
        #region ◎イベント | ABS

        /// <summary>
        /// 計算機クリアボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_CounterClear_ABS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClearCurrentValueCounter();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 移動開始ボタンのクリックイベント(位置データ)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Drive_ABS_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // Besides the fixed limits, CheckChildrenValue_ABS rejects a target outside the
                // axis's stroke limits, so no move outside the stroke is requested from this
                // panel.
                if (this.CheckChildrenValue_ABS())
                {
                    return;
                }

                decimal Position;
                if (!CCommon.TryParseDecimal(this.uiTextBox_Position_ABS.Text, 3, out Position))
                {
                    return;
                }

                decimal CmdSpeed;
                if (!CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_ABS.Text, 3, out CmdSpeed))
                {
                    return;
                }

                // SetABS takes the speed before the position, unlike the order of the text boxes.
                // The pulse then uses SVI_PSIGn rather than a move-direction signal.
                CFunctionManager.GetInstance().SetABS(info.UnitName, CmdSpeed, Position);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_PSIGn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_PSIGn", (UInt32)info.AxisNo, true);

                // Enabled once the absolute move has been pulsed, so the user can send the
                // return-to-stop pulse for this axis.
                this.uiButton_ReturnPreStopPos_ABS.IsEnabled = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Stop_ABS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.AxisInfo == null)
                {
                    return;
                }

                // Refreshes the ABS highlighting only; SIGI_RESET is written regardless.
                this.CheckChildrenValue_ABS();

                CFunctionManager.GetInstance().SetMainSignal_On("SIGI_RESET");

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止位置に戻るボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_ReturnPreStopPos_ABS_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;
            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // The same return-to-stop pulse as the step tabs: SVI_RPSIGn off, then on.
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SVI_RPSIGn", (UInt32)info.AxisNo, true);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | ABS

        //56p_38//
        #region ◎イベント | HOME

        /// <summary>
        /// 計算機クリアボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_CounterClear_HOME_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClearCurrentValueCounter();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 移動開始ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Drive_HOME_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // Only the four numeric homing fields are validated here. The type and direction
                // are checked separately below, and each missing one returns silently.
                if (this.CheckChildrenValue_HOME())
                {
                    return;
                }

                FrameworkElement Item;
                // The combo has no selection when the stored HomingType matched no Tag. In that
                // case nothing is sent and no message is shown.
                if ((Item = this.uiComboBox_ReturnOriType.SelectedItem as FrameworkElement) == null)
                {
                    return;
                }
                // The Tag is unboxed to HomingType; SetServoUnitDef set every item's Tag to a
                // HomingType value.
                Function.Define.HomingType HomingType = (Function.Define.HomingType)Item.Tag;

                Function.Define.HomingDirection HomingDirection;
                // IsChecked is a nullable bool, so comparing with true treats null and false
                // alike. With neither button checked the handler returns.
                if (this.uiRadioButton_Normal.IsChecked == true)
                {
                    HomingDirection = Function.Define.HomingDirection.Normal;
                }
                else if (this.uiRadioButton_Reverse.IsChecked == true)
                {
                    HomingDirection = Function.Define.HomingDirection.Reverse;
                }
                else
                {
                    return;
                }

                decimal ReturnOriSpeed;
                // The four homing values were already checked above; these parses only turn the
                // text into the numbers passed to SetHOME.
                if (!CCommon.TryParseDecimal(this.uiTextBox_ReturnOriSpeed.Text, 3, out ReturnOriSpeed))
                {
                    return;
                }
                decimal ApproachSpeed;
                if (!CCommon.TryParseDecimal(this.uiTextBox_ApproachSpeed.Text, 3, out ApproachSpeed))
                {
                    return;
                }
                decimal CreepRate;
                if (!CCommon.TryParseDecimal(this.uiTextBox_CreepRate.Text, 3, out CreepRate))
                {
                    return;
                }
                decimal FinalDistance;
                if (!CCommon.TryParseDecimal(this.uiTextBox_FinalDistance.Text, 3, out FinalDistance))
                {
                    return;
                }
                // All seven values go to SetHOME in one call, and SIGSVI_HOMEn is then written off
                // and on. No return-to-stop button is enabled for homing.
                CFunctionManager.GetInstance().SetHOME(info.UnitName, HomingType, HomingDirection, ReturnOriSpeed, ApproachSpeed, CreepRate, FinalDistance);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_HOMEn", (UInt32)info.AxisNo, false);
                CFunctionManager.GetInstance().SetAxisCtrl_OnOrOff("SIGSVI_HOMEn", (UInt32)info.AxisNo, true);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_Stop_HOME_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.AxisInfo == null)
                {
                    return;
                }

                // Refreshes the highlighting of the four homing fields, then sends SIGI_RESET
                // whatever the result.
                this.CheckChildrenValue_HOME();

                CFunctionManager.GetInstance().SetMainSignal_On("SIGI_RESET");

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | HOME

        //57p_39//
        #region ◎イベント | ORI

        /// <summary>
        /// 設定ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton_SetOrigin_Click(object sender, RoutedEventArgs e)
        {
            CAxisInfo info = null;

            try
            {
                if ((info = this.AxisInfo) == null)
                {
                    return;
                }

                // The offset must parse and fall within Offset_Min..Offset_Max. This button's tab
                // is enabled only while IsABS is true.
                if (this.CheckChildrenValue_ORI())
                {
                    return;
                }

                decimal Offset;
                if (!CCommon.TryParseDecimal(this.uiTextBox_Offset.Text, 3, out Offset))
                {
                    return;
                }

                // The offset goes through SetHomeOffset by unit name alone. Unlike the drive
                // handlers, no axis signal is pulsed afterwards.
                CFunctionManager.GetInstance().SetHomeOffset(info.UnitName, Offset);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion ◎イベント | ORI

        //59p//
        #region JOG

        /// <summary>
        /// JOG メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_JOG_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking again when focus leaves updates the red highlight and the 3-place text
                // as soon as the user moves on, not only when a drive is attempted.
                this.CheckChildrenValue_JOG();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// JOG 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_JOG()
        {
            // Counts failing fields and returns true when at least one check reports an error, so
            // true means invalid throughout this panel.
            Int32 iErrorCount = 0;

            try
            {
                if (this.CheckValue_CmdSpeed_JOG())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// 引数で指定した速度が マシン側最大速度を超えるか ※マシン側最大速度が指定されていない場合はfalseを返す
        /// </summary>
        /// <param name="in_CompareSpeed">比較する速度</param>
        /// <returns></returns>
        private bool CheckValue_MachineSideMaxSpeed(decimal in_CompareSpeed)
        {
            // Returns true only when a maximum is known and the speed exceeds it. A null AxisInfo
            // or a MachineSideMaxSpeed of 0 turns this limit off.
            bool bMachineSideMaxSpeedLower = false;
            try
            {
                // The test is strictly greater. For example, with a maximum of 500.000, a speed of
                // 600.000 returns true and 500.000 returns false.
                if (this.AxisInfo != null && this.AxisInfo.MachineSideMaxSpeed != 0 && in_CompareSpeed > this.AxisInfo.MachineSideMaxSpeed)
                {
                    bMachineSideMaxSpeedLower = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bMachineSideMaxSpeedLower;
        }

        /// <summary>
        /// JOG 指令速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_CmdSpeed_JOG()
        {
            bool bErrorExists = false;
            decimal dcCmdSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_CmdSpeed_JOG == null)
                {
                    // The first call records the box's normal background, which valid values
                    // restore later. This must happen before any red brush is applied, or the red
                    // would be stored as the normal colour.
                    this.BackgroundBrush_CmdSpeed_JOG = this.uiTextBox_CmdSpeed_JOG.Background;
                }

                // A valid speed parses, lies inclusively within CmdSpeed_Min..CmdSpeed_Max and
                // does not exceed the machine-side maximum. The && chain stops at the first
                // failure, so text that does not parse never reaches the range tests.
                if (CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_JOG.Text, 3, out dcCmdSpeed)
                    && CmdSpeed_Min <= dcCmdSpeed && dcCmdSpeed <= CmdSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcCmdSpeed)
                    )
                {
                    this.uiTextBox_CmdSpeed_JOG.Background = this.BackgroundBrush_CmdSpeed_JOG;
                    // Valid text is rewritten with DecimalToString to 3 places, so the box always
                    // shows the form of the value that will be sent.
                    this.uiTextBox_CmdSpeed_JOG.Text = CCommon.DecimalToString(dcCmdSpeed, 3);
                }
                else
                {
                    // A new red brush is made on each failed check, and the text is left as typed
                    // so the user can correct it.
                    this.uiTextBox_CmdSpeed_JOG.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion JOG

        //59p//
        #region STEPP

        /// <summary>
        /// STEPP メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_STEPP_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue_STEPP();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// STEPP 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_STEPP()
        {
            // Both checks run every time, so both boxes are coloured even when the first one
            // fails.
            Int32 iErrorCount = 0;

            try
            {
                if (this.CheckValue_Movement_STEPP())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_CmdSpeed_STEPP())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// STEPP 移動量 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_Movement_STEPP()
        {
            bool bErrorExists = false;
            decimal dcMovement = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_Movement_STEPP == null)
                {
                    // Captures the distance box's normal background on the first run, before any
                    // red brush can replace it.
                    this.BackgroundBrush_Movement_STEPP = this.uiTextBox_Movement_STEPP.Background;
                }

                // The distance has no machine-side limit. For example, 0 fails because
                // Movement_Min is 0.001, so a zero-length step cannot start, and a negative value
                // fails too; the direction is chosen by calling SetSTEP_P or SetSTEP_N, not by the
                // sign.
                if (CCommon.TryParseDecimal(this.uiTextBox_Movement_STEPP.Text, 3, out dcMovement)
                    && Movement_Min <= dcMovement && dcMovement <= Movement_Max
                    )
                {
                    this.uiTextBox_Movement_STEPP.Background = this.BackgroundBrush_Movement_STEPP;
                    this.uiTextBox_Movement_STEPP.Text = CCommon.DecimalToString(dcMovement, 3);
                }
                else
                {
                    this.uiTextBox_Movement_STEPP.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// STEPP 指令速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_CmdSpeed_STEPP()
        {
            bool bErrorExists = false;
            decimal dcCmdSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_CmdSpeed_STEPP == null)
                {
                    // Records the step-speed box's normal brush before any red can be applied.
                    this.BackgroundBrush_CmdSpeed_STEPP = this.uiTextBox_CmdSpeed_STEPP.Background;
                }

                // Same rule as the JOG speed: inclusive CmdSpeed limits plus the machine-side
                // maximum when one is known.
                if (CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_STEPP.Text, 3, out dcCmdSpeed)
                    && CmdSpeed_Min <= dcCmdSpeed && dcCmdSpeed <= CmdSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcCmdSpeed)
                    )
                {
                    this.uiTextBox_CmdSpeed_STEPP.Background = this.BackgroundBrush_CmdSpeed_STEPP;
                    this.uiTextBox_CmdSpeed_STEPP.Text = CCommon.DecimalToString(dcCmdSpeed, 3);
                }
                else
                {
                    this.uiTextBox_CmdSpeed_STEPP.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion STEPP

        //60p//
        #region STEPM

        /// <summary>
        /// STEPM メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_STEPM_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue_STEPM();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// STEPM 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_STEPM()
        {
            // Both STEPM checks run every time, so each box shows its own state.
            Int32 iErrorCount = 0;

            try
            {
                if (this.CheckValue_Movement_STEPM())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_CmdSpeed_STEPM())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// STEPM 移動量 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_Movement_STEPM()
        {
            bool bErrorExists = false;
            decimal dcMovement = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_Movement_STEPM == null)
                {
                    this.BackgroundBrush_Movement_STEPM = this.uiTextBox_Movement_STEPM.Background;
                }

                // Uses the same Movement_Min..Movement_Max range as STEPP, so reverse distances
                // are entered as positive numbers too.
                if (CCommon.TryParseDecimal(this.uiTextBox_Movement_STEPM.Text, 3, out dcMovement)
                    && Movement_Min <= dcMovement && dcMovement <= Movement_Max
                    )
                {
                    this.uiTextBox_Movement_STEPM.Background = this.BackgroundBrush_Movement_STEPM;
                    this.uiTextBox_Movement_STEPM.Text = CCommon.DecimalToString(dcMovement, 3);
                }
                else
                {
                    this.uiTextBox_Movement_STEPM.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// STEPM 指令速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_CmdSpeed_STEPM()
        {
            bool bErrorExists = false;
            decimal dcCmdSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_CmdSpeed_STEPM == null)
                {
                    this.BackgroundBrush_CmdSpeed_STEPM = this.uiTextBox_CmdSpeed_STEPM.Background;
                }

                // The STEPM speed check uses the same limits as STEPP; both tabs start from the
                // same STEPSpeed value.
                if (CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_STEPM.Text, 3, out dcCmdSpeed)
                    && CmdSpeed_Min <= dcCmdSpeed && dcCmdSpeed <= CmdSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcCmdSpeed)
                    )
                {
                    this.uiTextBox_CmdSpeed_STEPM.Background = this.BackgroundBrush_CmdSpeed_STEPM;
                    this.uiTextBox_CmdSpeed_STEPM.Text = CCommon.DecimalToString(dcCmdSpeed, 3);
                }
                else
                {
                    this.uiTextBox_CmdSpeed_STEPM.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion STEPM

        //60p//
        #region ABS

        /// <summary>
        /// ABS メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_ABS_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue_ABS();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ABS 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_ABS()
        {
            Int32 iErrorCount = 0;

            try
            {
                // Both checks run every time, so the position and speed boxes are each coloured on
                // their own result.
                if (this.CheckValue_Position_ABS())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_CmdSpeed_ABS())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// ABS 位置データ 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_Position_ABS()
        {
            bool bErrorExists = false;
            decimal dcPosition = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_Position_ABS == null)
                {
                    this.BackgroundBrush_Position_ABS = this.uiTextBox_Position_ABS.Background;
                }

                // The position must pass both the fixed Position_Min..Position_Max range and the
                // stroke range StrokeL..StrokeH. For example, with StrokeL -100.000 and StrokeH
                // 500.000, a target of 600.000 turns red even though the fixed range allows it.
                if (CCommon.TryParseDecimal(this.uiTextBox_Position_ABS.Text, 3, out dcPosition)
                    && Position_Min <= dcPosition && dcPosition <= Position_Max
                    && this.AxisInfo.StrokeL <= dcPosition && dcPosition <= this.AxisInfo.StrokeH
                    )
                {
                    this.uiTextBox_Position_ABS.Background = this.BackgroundBrush_Position_ABS;
                    this.uiTextBox_Position_ABS.Text = CCommon.DecimalToString(dcPosition, 3);
                }
                else
                {
                    this.uiTextBox_Position_ABS.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// ABS 指令速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_CmdSpeed_ABS()
        {
            bool bErrorExists = false;
            decimal dcCmdSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_CmdSpeed_ABS == null)
                {
                    this.BackgroundBrush_CmdSpeed_ABS = this.uiTextBox_CmdSpeed_ABS.Background;
                }

                // The ABS speed check repeats the JOG rule, so a speed above the machine-side
                // maximum blocks the absolute move as well.
                if (CCommon.TryParseDecimal(this.uiTextBox_CmdSpeed_ABS.Text, 3, out dcCmdSpeed)
                    && CmdSpeed_Min <= dcCmdSpeed && dcCmdSpeed <= CmdSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcCmdSpeed)
                    )
                {
                    this.uiTextBox_CmdSpeed_ABS.Background = this.BackgroundBrush_CmdSpeed_ABS;
                    this.uiTextBox_CmdSpeed_ABS.Text = CCommon.DecimalToString(dcCmdSpeed, 3);
                }
                else
                {
                    this.uiTextBox_CmdSpeed_ABS.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion ABS

        //61p//
        #region HOME

        /// <summary>
        /// HOME メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_HOME_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue_HOME();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// HOME 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_HOME()
        {
            // All four numeric homing fields are checked every time. The homing type and direction
            // are checked only in the drive handler.
            Int32 iErrorCount = 0;

            try
            {
                if (this.CheckValue_ReturnOriSpeed())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_ApproachSpeed())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_CreepRate())
                {
                    iErrorCount++;
                }

                if (this.CheckValue_FinalDistance())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// HOME 開始点に戻す速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_ReturnOriSpeed()
        {
            bool bErrorExists = false;
            decimal dcReturnOriSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_ReturnOriSpeed == null)
                {
                    this.BackgroundBrush_ReturnOriSpeed = this.uiTextBox_ReturnOriSpeed.Background;
                }

                // The return speed is limited by its own bounds and by the machine-side maximum
                // when one is known.
                if (CCommon.TryParseDecimal(this.uiTextBox_ReturnOriSpeed.Text, 3, out dcReturnOriSpeed)
                    && ReturnOriSpeed_Min <= dcReturnOriSpeed && dcReturnOriSpeed <= ReturnOriSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcReturnOriSpeed)
                    )
                {
                    this.uiTextBox_ReturnOriSpeed.Background = this.BackgroundBrush_ReturnOriSpeed;
                    this.uiTextBox_ReturnOriSpeed.Text = CCommon.DecimalToString(dcReturnOriSpeed, 3);
                }
                else
                {
                    this.uiTextBox_ReturnOriSpeed.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// HOME 再接近速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_ApproachSpeed()
        {
            bool bErrorExists = false;
            decimal dcApproachSpeed = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_ApproachSpeed == null)
                {
                    this.BackgroundBrush_ApproachSpeed = this.uiTextBox_ApproachSpeed.Background;
                }

                // The approach speed uses the same two limits: its own fixed range and the
                // machine-side maximum.
                if (CCommon.TryParseDecimal(this.uiTextBox_ApproachSpeed.Text, 3, out dcApproachSpeed)
                    && ApproachSpeed_Min <= dcApproachSpeed && dcApproachSpeed <= ApproachSpeed_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcApproachSpeed)
                    )
                {
                    this.uiTextBox_ApproachSpeed.Background = this.BackgroundBrush_ApproachSpeed;
                    this.uiTextBox_ApproachSpeed.Text = CCommon.DecimalToString(dcApproachSpeed, 3);
                }
                else
                {
                    this.uiTextBox_ApproachSpeed.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// HOME クリープ速度 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_CreepRate()
        {
            bool bErrorExists = false;
            decimal dcCreepRate = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_CreepRate == null)
                {
                    this.BackgroundBrush_CreepRate = this.uiTextBox_CreepRate.Background;
                }

                // The creep speed must also stay within the machine-side maximum. For example,
                // with a maximum of 10.000, a creep speed of 12.000 turns red.
                if (CCommon.TryParseDecimal(this.uiTextBox_CreepRate.Text, 3, out dcCreepRate)
                    && CreepRate_Min <= dcCreepRate && dcCreepRate <= CreepRate_Max
                    && !this.CheckValue_MachineSideMaxSpeed(dcCreepRate)
                    )
                {
                    this.uiTextBox_CreepRate.Background = this.BackgroundBrush_CreepRate;
                    this.uiTextBox_CreepRate.Text = CCommon.DecimalToString(dcCreepRate, 3);
                }
                else
                {
                    this.uiTextBox_CreepRate.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        /// <summary>
        /// HOME 最終移動量 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_FinalDistance()
        {
            bool bErrorExists = false;
            decimal dcFinalDistance = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_FinalDistance == null)
                {
                    this.BackgroundBrush_FinalDistance = this.uiTextBox_FinalDistance.Background;
                }

                // The final distance is the only homing field that may be zero or negative, and it
                // is not compared with the machine-side maximum because it is a distance, not a
                // speed.
                if (CCommon.TryParseDecimal(this.uiTextBox_FinalDistance.Text, 3, out dcFinalDistance)
                    && FinalDistance_Min <= dcFinalDistance && dcFinalDistance <= FinalDistance_Max
                    )
                {
                    this.uiTextBox_FinalDistance.Background = this.BackgroundBrush_FinalDistance;
                    this.uiTextBox_FinalDistance.Text = CCommon.DecimalToString(dcFinalDistance, 3);
                }
                else
                {
                    this.uiTextBox_FinalDistance.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion HOME

        //63p//
        #region ORI

        /// <summary>
        /// ORI メインから外れた場合にパラメータチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiOperationTab_ORI_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue_ORI();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ORI 子要素チェック
        /// </summary>
        private bool CheckChildrenValue_ORI()
        {
            // The offset is the only ORI field, so the total is at most 1.
            Int32 iErrorCount = 0;

            try
            {
                if (this.CheckValue_Offset())
                {
                    iErrorCount++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (iErrorCount > 0);
        }

        /// <summary>
        /// ORI オフセット値 値チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckValue_Offset()
        {
            bool bErrorExists = false;
            decimal dcOffset = 0;
            try
            {
                //背景色のプロパティが値なしならデフォルトのものを設定//
                if (this.BackgroundBrush_Offset == null)
                {
                    this.BackgroundBrush_Offset = this.uiTextBox_Offset.Background;
                }

                // The offset may be zero or negative; only the parse and the fixed
                // Offset_Min..Offset_Max range are checked.
                if (CCommon.TryParseDecimal(this.uiTextBox_Offset.Text, 3, out dcOffset)
                    && Offset_Min <= dcOffset && dcOffset <= Offset_Max
                    )
                {
                    this.uiTextBox_Offset.Background = this.BackgroundBrush_Offset;
                    this.uiTextBox_Offset.Text = CCommon.DecimalToString(dcOffset, 3);
                }
                else
                {
                    this.uiTextBox_Offset.Background = new SolidColorBrush(Colors.Red);
                    bErrorExists = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bErrorExists;
        }

        #endregion ORI


    }
}
