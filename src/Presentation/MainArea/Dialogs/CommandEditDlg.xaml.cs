/*
 * A WPF dialog for editing one servo motion command on a chart page. SetCommandData keeps a clone
 * of the given command, finds the servo unit definition for the page, and fills the text boxes.
 * Each field is checked on focus loss and again before preview or OK, and bad fields are painted
 * red. GetCommandData builds a fresh clone from the text boxes and recomputes the velocity plan.
 * OK then asks the chart definition whether the edited command fits before closing with
 * DialogResult true. Pressing and releasing the preview button switches IsShowPreview, which
 * raises IsShowPreviewChanged for listeners.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

using MAWorks.Resources;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using MAWorks.Data;
namespace MAWorks.Presentation.MainArea.Dialogs
{
    
    /// <summary>
    /// CommandEditDlg.xaml の相互作用ロジック
    /// </summary>
	public partial class CommandEditDlg : Window
	{
        #region Member
        /// <summary>
        /// Public backing field for IsShowPreview. Writing to it directly skips the change event.
        /// </summary>
        public bool _IsShowPreview = false;
        public delegate void IsShowPreviewChangedEventHandler(object in_sender, bool in_bShowPreview);
        /// <summary>
        /// Raised only from the IsShowPreview setter, and only when the value actually changes,
        /// with the new value as the bool argument.
        /// </summary>
        public event IsShowPreviewChangedEventHandler IsShowPreviewChanged = null;

        /// <summary>
        /// Holds the text box's normal foreground so that the red marking of an adjusted command
        /// speed can be undone when the text changes.
        /// </summary>
        private Brush ForegroundBrush_CommandSpeed = null;
       
        #region Input Range
        /// <summary>
        /// Upper limit for the minutes box, derived from the chart's maximum time, which is in
        /// seconds because GetStartTime compares minutes*60+seconds against Chart_Time_Max.
        /// </summary>
        public static readonly decimal StartTime_Min_Max =  CCommonDef.Chart_Time_Max / 60;
        /// <summary>
        /// Each BackgroundBrush_* field stores a text box's original background the first time its
        /// check runs, so a field that becomes valid again can get its normal color back after
        /// being painted red.
        /// </summary>
        private Brush BackgroundBrush_StartTime_Min = null;
        /// <summary>
        /// Matches the two decimal places used for seconds, so 59.99 is the largest value before it
        /// would roll over into a minute.
        /// </summary>
        public static readonly decimal StartTime_Sec_Max = 59.99m;
        private Brush BackgroundBrush_StartTime_Sec = null;
        public static readonly decimal StartTime_Max = CCommonDef.Chart_Time_Max;
        /// <summary>
        /// Int32.MaxValue scaled to three decimals, so movement ranges from -2147483.647 to
        /// 2147483.647, matching the three digits used when the movement is parsed and shown.
        /// </summary>
        public static readonly decimal Movement_Min = -Int32.MaxValue / new Decimal(1000);
        public static readonly decimal Movement_Max = Int32.MaxValue / new Decimal(1000);
        private Brush BackgroundBrush_Movement = null;
        
        public static readonly decimal CommandSpeed_Min = CCommonDef.Servo_CommandSpeed_Min;
        public static readonly decimal CommandSpeed_Max = CCommonDef.Servo_CommandSpeed_Max;
        private Brush BackgroundBrush_CommandSpeed = null;

        /// <summary>
        /// Only one pair of limits is applied to the Acc and Dec boxes: the time limits when the
        /// unit's AccelerationUnit is sec, and the acceleration limits for any other unit.
        /// </summary>
        public static readonly decimal AccTime_Min = CCommonDef.Servo_AccTime_Min;
        public static readonly decimal AccTime_Max = CCommonDef.Servo_AccTime_Max;
        public static readonly decimal Acc_Min = CCommonDef.Servo_Acc_Min;
        public static readonly decimal Acc_Max = CCommonDef.Servo_Acc_Max;
        private Brush BackgroundBrush_Acc = null;

        public static readonly decimal DecTime_Min = CCommonDef.Servo_DecTime_Min;
        public static readonly decimal DecTime_Max = CCommonDef.Servo_DecTime_Max;
        public static readonly decimal Dec_Min = CCommonDef.Servo_Dec_Min;
        public static readonly decimal Dec_Max = CCommonDef.Servo_Dec_Max;
        private Brush BackgroundBrush_Dec = null;
        #endregion
        
        #endregion

        #region Property
        /// <summary>
        /// The setter is private, so only the preview button handlers can change it. Listeners are
        /// told only on a real transition, so a repeated press or release raises nothing.
        /// </summary>
        public bool IsShowPreview
        { 
            get { return this._IsShowPreview; }
            private set 
            {
                if (this._IsShowPreview == value) { return; }
                this._IsShowPreview = value;
                    
                if (this.IsShowPreviewChanged != null) { this.IsShowPreviewChanged(this, this._IsShowPreview); }
            }
        }

        /// <summary>
        /// Reads the chart definition from the shared project data each time and throws an NG error
        /// when no project is loaded.
        /// </summary>
        private CChartDef ChartDef
        {
            get
            {
                if (MAWorks.Data.CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return MAWorks.Data.CData.GetInstance().ProjectData.ChartDef;
            }
        }
        
        public ChartPageInfo ChartPageInfo
        {
            get;
            private set;
        }

        public CServoUnitDef ServoUnitDef
        { 
            get;
            private set;
        }

        /// <summary>
        /// The working clone made in SetCommandData. It stays null until then, so SetCommandData
        /// must be called before the dialog is shown or used. The comment edit dialog also writes
        /// CommentDetail into this object directly.
        /// </summary>
        public CCommandData CommandData
        {
            get;
            private set;
        }

        #endregion

        #region Method
        /// <summary>
        /// Only the Professional status shows the acceleration and deceleration rows and makes the
        /// window taller (300 instead of 250). In other modes those boxes are collapsed but still
        /// hold values and are still checked.
        /// </summary>
        public CommandEditDlg()
		{
			this.InitializeComponent();
            this.CommandData = null;

            if (CFunctionManager.GetInstance().GetStatus(StatusValue.Professional))
            {
                this.uiLabel_Acc.Visibility = Visibility.Visible;
                this.uiTextBox_Acc.Visibility = Visibility.Visible;
                this.uiLabel_Acc_Unit.Visibility = Visibility.Visible;
                this.uiLabel_Dec.Visibility = Visibility.Visible;
                this.uiTextBox_Dec.Visibility = Visibility.Visible;
                this.uiLabel_Dec_Unit.Visibility = Visibility.Visible;

                this.Height = 300;
            }
            else 
            {
                this.uiLabel_Acc.Visibility = Visibility.Collapsed;
                this.uiTextBox_Acc.Visibility = Visibility.Collapsed;
                this.uiLabel_Acc_Unit.Visibility = Visibility.Collapsed;
                this.uiLabel_Dec.Visibility = Visibility.Collapsed;
                this.uiTextBox_Dec.Visibility = Visibility.Collapsed;
                this.uiLabel_Dec_Unit.Visibility = Visibility.Collapsed;

                this.Height = 250;
            }
		}

        /// <summary>
        /// Works on a clone, so the caller's command is not changed by editing. It throws PARAM_ERR
        /// if the clone is not a CCommandData or if the page's unit is not a servo unit.
        /// </summary>
        public void SetCommandData(ChartPageInfo in_ChartPageInfo, CCommandData in_CommandData)
        {
            try
            {
                this.CommandData = in_CommandData.Clone() as CCommandData;
                if (this.CommandData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

                this.ChartPageInfo = in_ChartPageInfo;

                // ServoUnitDef supplies the command unit used for the unit labels and the
                // AccelerationUnit that decides which acceleration fields are shown, checked and
                // read back.
                this.ServoUnitDef = this.ChartDef.GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo) as CServoUnitDef;
                if (this.ServoUnitDef == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

                // 開始位置
                this.SetStartTime(in_CommandData.StartTime);

                // 移動量
                this.uiTextBox_Movement.Text = CCommon.DecimalToString(in_CommandData.Movement, 3);
                this.uiLabel_Movement_Unit.Text = CCommon.GetCommandUnitString(this.ServoUnitDef.CommandUnit);

                // 指令速度
                this.uiTextBox_CommandSpeed.Text = CCommon.DecimalToString(in_CommandData.CorrectionSpeed, 3);
                // The foreground is captured here before it is possibly turned red. A speed that
                // was corrected, where CorrectionSpeed differs from SpeedReference, is shown in
                // red. The box shows the corrected speed, but GetCommandData writes its text back
                // into SpeedReference.
                this.ForegroundBrush_CommandSpeed = this.uiTextBox_CommandSpeed.Foreground;
                if (in_CommandData.CorrectionSpeed != in_CommandData.SpeedReference)
                {
                    this.uiTextBox_CommandSpeed.Foreground = new SolidColorBrush(Colors.Red);
                }
                this.uiLabel_CommandSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(this.ServoUnitDef.CommandUnit));

                // 説明
                this.uiTextBox_Comment.Text = in_CommandData.CommentTitle;

                // For seconds the boxes hold acceleration and deceleration times with two
                // decimals. For command units per second squared they hold rates with three
                // decimals. Any other unit leaves the boxes and their labels as they were.
                switch (this.ServoUnitDef.AccelerationUnit)
                {
                    case AccelerationUnits.sec:
                        {
                            // 加速時間
                            this.uiLabel_Acc.Text = YeResource.GetString("ACCTIME");
                            this.uiTextBox_Acc.Text = CCommon.DecimalToString(in_CommandData.AccelerationTime, 2);
                            this.uiLabel_Acc_Unit.Text = YeResource.GetString("UNIT_SEC");

                            // 減速時間
                            this.uiLabel_Dec.Text = YeResource.GetString("DECTIME");
                            this.uiTextBox_Dec.Text = CCommon.DecimalToString(in_CommandData.DecelerationTime, 2);
                            this.uiLabel_Dec_Unit.Text = YeResource.GetString("UNIT_SEC");
                        }
                        break;
                    case AccelerationUnits.CommandUnit_per_secX2:
                        {
                            // 加速度
                            this.uiLabel_Acc.Text = YeResource.GetString("ACC");
                            this.uiTextBox_Acc.Text = CCommon.DecimalToString(in_CommandData.Acceleration, 3);
                            this.uiLabel_Acc_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(this.ServoUnitDef.CommandUnit));

                            // 減速度
                            this.uiLabel_Dec.Text = YeResource.GetString("DEC");
                            this.uiTextBox_Dec.Text = CCommon.DecimalToString(in_CommandData.Deceleration, 3);
                            this.uiLabel_Dec_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(this.ServoUnitDef.CommandUnit));
                        }
                        break;
                    default:
                        break;
                }
                
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds a new command from a fresh clone of the working copy and the current text, then
        /// recomputes the velocity plan. decimal.Parse throws on text that does not parse, so
        /// callers run CheckChildrenValue first. The working copy itself is never changed here.
        /// </summary>
        public CCommandData GetCommandData()
        {
            CCommandData CommandData = null;

            try
            {
                // Cloning again on each call means repeated previews never build on the results of
                // an earlier preview.
                CommandData = this.CommandData.Clone() as CCommandData;

                // 開始位置
                CommandData.UpdateStartTime(this.GetStartTime(), true);

                // 移動量
                CommandData.Movement = decimal.Parse(this.uiTextBox_Movement.Text);

                // 指令速度
                CommandData.SpeedReference = decimal.Parse(this.uiTextBox_CommandSpeed.Text);

                // 説明
                CommandData.CommentTitle = this.uiTextBox_Comment.Text;
                // The detail has no text box. It comes from the working copy, which is where the
                // comment edit dialog stores the detail the user changed.
                CommandData.CommentDetail = this.CommandData.CommentDetail;

                switch (this.ServoUnitDef.AccelerationUnit)
                {
                    case AccelerationUnits.sec:
                        {
                            // 加速時間
                            CommandData.AccelerationTime = decimal.Parse(this.uiTextBox_Acc.Text);

                            // 減速時間
                            CommandData.DecelerationTime = decimal.Parse(this.uiTextBox_Dec.Text);
                        }
                        break;
                    case AccelerationUnits.CommandUnit_per_secX2:
                        {
                            // 加速度
                            CommandData.Acceleration = decimal.Parse(this.uiTextBox_Acc.Text);

                            // 減速度
                            CommandData.Deceleration = decimal.Parse(this.uiTextBox_Dec.Text);
                        }
                        break;
                    default:
                        break;
                }

                // 速度計画データ
                CCommon.GetVelocityPlotData(ref CommandData, this.ServoUnitDef.AccelerationUnit);

                // リンクで移動している指令はオフセット計算で後で移動するので、先に移動しておく
                decimal dcOffset = (this.CommandData.EndTime - CommandData.EndTime);
                // The offset is the original end time minus the new end time. Example: the
                // original end is 10 and the new end is 12, so the offset is -2 and each linked
                // command's StartTime goes up by 2.
                foreach (CLinkCommandData Data in CommandData.LinkDstDataList)
                {
                    Data.StartTime -= dcOffset;
                } 
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return CommandData;
        }

        /// <summary>
        /// Splits seconds into a minutes box and a seconds box.
        /// </summary>
        private void SetStartTime(decimal in_dcStartTime)
        {
            try
            {
                decimal dcMin = 0;
                // Example: 125.5 seconds gives 125.5 % 60 = 5.5 seconds, then (125.5 - 5.5) / 60 =
                // 2 minutes.
                decimal dcSec = in_dcStartTime % 60;
                dcMin = (in_dcStartTime - dcSec) / 60;

                this.uiTextBox_StartTime_Min.Text = CCommon.DecimalToString(dcMin, 0);
                this.uiTextBox_StartTime_Sec.Text = CCommon.DecimalToString(dcSec, 2);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Inverse of SetStartTime: for 2 minutes and 5.5 seconds it returns 2*60 + 5.5 = 125.5. It
        /// throws an NG error when either box does not parse with its digit count.
        /// </summary>
        private decimal GetStartTime()
        {
            decimal dcStartTime = 0;

            try
            {
                decimal dcMin;
                if (!CCommon.TryParseDecimal(uiTextBox_StartTime_Min.Text, 0, out dcMin)) { CMAException.ThrowMAException(MAWErrorCode.NG); }
                
                decimal dcSec;
                if (!CCommon.TryParseDecimal(uiTextBox_StartTime_Sec.Text, 2, out dcSec)) { CMAException.ThrowMAException(MAWErrorCode.NG); }
                
                dcStartTime = dcMin * 60 + dcSec;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return dcStartTime;
        }
        #region EventMethod

        /// <summary>
        /// Any change that alters the text, whether typed or reformatted by a check, restores the
        /// normal foreground. This removes the red marking of a corrected speed set in
        /// SetCommandData.
        /// </summary>
        private void uiTextBox_CommandSpeed_TextChanged(object in_sender, TextChangedEventArgs in_e)
        {
            try
            {
                if (this.ForegroundBrush_CommandSpeed == null) { this.ForegroundBrush_CommandSpeed = this.uiTextBox_CommandSpeed.Foreground; }
                this.uiTextBox_CommandSpeed.Foreground = this.ForegroundBrush_CommandSpeed;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        
        /// <summary>
        /// 説明編集ダイアログ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void uiEditButton_Click(object sender, RoutedEventArgs e)
		{
            CommentEditDlg Dlg = null;
            try
            {
                // The sub-dialog gets the title from the text box and the detail from the working
                // copy. On OK both are written back. If it is cancelled, nothing changes.
                Dlg = new CommentEditDlg();
                Dlg.CommentTitle = this.uiTextBox_Comment.Text;
                Dlg.CommentDetail = this.CommandData.CommentDetail;
                Dlg.Owner = this;
                if (Dlg.ShowDialog() != true) { return; }

                this.uiTextBox_Comment.Text = Dlg.CommentTitle;
                this.CommandData.CommentDetail = Dlg.CommentDetail;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
		}

        /// <summary>
        /// Validation runs first, so an invalid field only gets painted red and no preview starts.
        /// A command whose computed CorrectionSpeed is zero is not previewed either. Otherwise the
        /// preview stays on while the button is held down.
        /// </summary>
        private void uiPreviewButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.CheckChildrenValue()) { return; }

                CCommandData CommandData = this.GetCommandData();
                // CorrectionSpeed is read after GetCommandData has passed the command by reference
                // through GetVelocityPlotData.
                if (CommandData.CorrectionSpeed == 0) { return; }
                
                this.IsShowPreview = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Releasing the button always ends the preview. If the preview never started, the setter
        /// sees no change and raises nothing.
        /// </summary>
        private void uiPreviewButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.IsShowPreview = false;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// The result is ignored here. The call is made so that every field is recolored as soon as
        /// the user leaves it.
        /// </summary>
        private void Children_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckChildrenValue();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Every check runs with no short-circuit, so every bad field is painted red in one pass.
        /// It returns true when at least one check failed, which means true signals errors, not
        /// success.
        /// </summary>
        private bool CheckChildrenValue()
        {
            int iResult = 0;

            try
            {
                if (this.CheckValue_StartTime_Min()) { ++iResult; }
                if (this.CheckValue_StartTime_Sec()) { ++iResult; }
                if (this.CheckValue_StartTime()) { ++iResult; }
                if (this.CheckValue_Movement()) { ++iResult; }
                if (this.CheckValue_CommandSpeed()) { ++iResult; }
                if (this.CheckValue_Acc()) { ++iResult; }
                if (this.CheckValue_Dec()) { ++iResult; }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (iResult > 0);
        }

        /// <summary>
        /// Each CheckValue_* method returns true on failure. On success it restores the saved
        /// background and rewrites the text in canonical form with that field's digit count. On
        /// failure it paints the box red and leaves the user's text in place.
        /// </summary>
        private bool CheckValue_StartTime_Min()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_StartTime_Min == null) { this.BackgroundBrush_StartTime_Min = this.uiTextBox_StartTime_Min.Background; }
                if (CCommon.TryParseDecimal(this.uiTextBox_StartTime_Min.Text, 0, out dcInput)
                    && CommandEditDlg.StartTime_Min_Max >= dcInput
                    && dcInput >= 0.00m)
                {
                    this.uiTextBox_StartTime_Min.Background = this.BackgroundBrush_StartTime_Min;
                    this.uiTextBox_StartTime_Min.Text = CCommon.DecimalToString(dcInput, 0);
                }
                else
                {
                    this.uiTextBox_StartTime_Min.Background = new SolidColorBrush(Colors.Red);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// The seconds value must lie between 0 and 59.99 and is normalized to two decimals.
        /// </summary>
        private bool CheckValue_StartTime_Sec()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_StartTime_Sec == null) { this.BackgroundBrush_StartTime_Sec = this.uiTextBox_StartTime_Sec.Background; }
                if (CCommon.TryParseDecimal(this.uiTextBox_StartTime_Sec.Text, 2, out dcInput)
                    && CommandEditDlg.StartTime_Sec_Max >= dcInput
                    && dcInput >= 0.00m)
                {
                    this.uiTextBox_StartTime_Sec.Background = this.BackgroundBrush_StartTime_Sec;
                    this.uiTextBox_StartTime_Sec.Text = CCommon.DecimalToString(dcInput, 2);
                }
                else
                {
                    this.uiTextBox_StartTime_Sec.Background = new SolidColorBrush(Colors.Red);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// The minutes and seconds boxes can each be valid while their sum is not, for example
        /// minutes at StartTime_Min_Max plus some seconds. This check paints both boxes red in that
        /// case.
        /// </summary>
        private bool CheckValue_StartTime()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_StartTime_Min == null) { this.BackgroundBrush_StartTime_Min = this.uiTextBox_StartTime_Min.Background; }
                if (this.BackgroundBrush_StartTime_Sec == null) { this.BackgroundBrush_StartTime_Sec = this.uiTextBox_StartTime_Sec.Background; }

                // The two field checks run again here. The combined time is computed only when
                // both pass, because GetStartTime would throw on text that does not parse. If
                // either one fails, this returns false and leaves that failure to be reported by
                // its own check.
                if (!this.CheckValue_StartTime_Min() && !this.CheckValue_StartTime_Sec())
                {
                    dcInput = this.GetStartTime();
                    if (CommandEditDlg.StartTime_Max >= dcInput
                        && dcInput >= 0.00m)
                    {
                        this.uiTextBox_StartTime_Min.Background = this.BackgroundBrush_StartTime_Min;
                        this.uiTextBox_StartTime_Sec.Background = this.BackgroundBrush_StartTime_Sec;
                    }
                    else
                    {
                        this.uiTextBox_StartTime_Min.Background = new SolidColorBrush(Colors.Red);
                        this.uiTextBox_StartTime_Sec.Background = new SolidColorBrush(Colors.Red);
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Besides the range limits, a movement of exactly zero is rejected.
        /// </summary>
        private bool CheckValue_Movement()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_Movement == null) { this.BackgroundBrush_Movement = this.uiTextBox_Movement.Background; }
                if (CCommon.TryParseDecimal(this.uiTextBox_Movement.Text, 3, out dcInput)
                    && CommandEditDlg.Movement_Min <= dcInput
                    && CommandEditDlg.Movement_Max >= dcInput
                    && dcInput != 0.000m)
                { 
                    this.uiTextBox_Movement.Background = this.BackgroundBrush_Movement;
                    this.uiTextBox_Movement.Text = CCommon.DecimalToString(dcInput, 3);
                }
                else
                {
                    this.uiTextBox_Movement.Background = new SolidColorBrush(Colors.Red);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// The speed is checked against the servo command speed limits with three decimals. When
        /// this reformats the text, the TextChanged handler also clears any red foreground.
        /// </summary>
        private bool CheckValue_CommandSpeed()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_CommandSpeed == null) { this.BackgroundBrush_CommandSpeed = this.uiTextBox_CommandSpeed.Background; }
                if (CCommon.TryParseDecimal(this.uiTextBox_CommandSpeed.Text, 3, out dcInput)
                    && CommandEditDlg.CommandSpeed_Min <= dcInput
                    && CommandEditDlg.CommandSpeed_Max >= dcInput)
                {
                    this.uiTextBox_CommandSpeed.Background = this.BackgroundBrush_CommandSpeed;
                    this.uiTextBox_CommandSpeed.Text = CCommon.DecimalToString(dcInput, 3);
                }
                else
                {
                    this.uiTextBox_CommandSpeed.Background = new SolidColorBrush(Colors.Red);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// The acceleration is checked even when it is hidden, using the value SetCommandData
        /// loaded into the box.
        /// </summary>
        private bool CheckValue_Acc()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_Acc == null) { this.BackgroundBrush_Acc = this.uiTextBox_Acc.Background; }
                // The default branch covers every unit except sec, including units that
                // SetCommandData neither fills nor GetCommandData reads.
                switch (this.ServoUnitDef.AccelerationUnit)
                {
                    case AccelerationUnits.sec:
                        {
                            if (CCommon.TryParseDecimal(this.uiTextBox_Acc.Text, 2, out dcInput)
                                && CommandEditDlg.AccTime_Min <= dcInput
                                && CommandEditDlg.AccTime_Max >= dcInput)
                            {
                                this.uiTextBox_Acc.Background = this.BackgroundBrush_Acc;
                                this.uiTextBox_Acc.Text = CCommon.DecimalToString(dcInput, 2);
                            }
                            else
                            {
                                this.uiTextBox_Acc.Background = new SolidColorBrush(Colors.Red);
                                bResult = true;
                            }
                        }
                        break;
                    default:
                        {
                            if (CCommon.TryParseDecimal(this.uiTextBox_Acc.Text, 3, out dcInput)
                                && CommandEditDlg.Acc_Min <= dcInput
                                && CommandEditDlg.Acc_Max >= dcInput)
                            {
                                this.uiTextBox_Acc.Background = this.BackgroundBrush_Acc;
                                this.uiTextBox_Acc.Text = CCommon.DecimalToString(dcInput, 3);
                            }
                            else
                            {
                                this.uiTextBox_Acc.Background = new SolidColorBrush(Colors.Red);
                                bResult = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Same structure as CheckValue_Acc, applied to the deceleration box with the Dec limits.
        /// </summary>
        private bool CheckValue_Dec()
        {
            bool bResult = false;
            decimal dcInput = 0;

            try
            {
                if (this.BackgroundBrush_Dec == null) { this.BackgroundBrush_Dec = this.uiTextBox_Dec.Background; }
                switch (this.ServoUnitDef.AccelerationUnit)
                {
                    case AccelerationUnits.sec:
                        {
                            if (CCommon.TryParseDecimal(this.uiTextBox_Dec.Text, 2, out dcInput)
                                && CommandEditDlg.DecTime_Min <= dcInput
                                && CommandEditDlg.DecTime_Max >= dcInput)
                            {
                                this.uiTextBox_Dec.Background = this.BackgroundBrush_Dec;
                                this.uiTextBox_Dec.Text = CCommon.DecimalToString(dcInput, 2);
                            }
                            else
                            {
                                this.uiTextBox_Dec.Background = new SolidColorBrush(Colors.Red);
                                bResult = true;
                            }
                        }
                        break;
                    default:
                        {
                            if (CCommon.TryParseDecimal(this.uiTextBox_Dec.Text, 3, out dcInput)
                                && CommandEditDlg.Dec_Min <= dcInput
                                && CommandEditDlg.Dec_Max >= dcInput)
                            {
                                this.uiTextBox_Dec.Background = this.BackgroundBrush_Dec;
                                this.uiTextBox_Dec.Text = CCommon.DecimalToString(dcInput, 3);
                            }
                            else
                            {
                                this.uiTextBox_Dec.Background = new SolidColorBrush(Colors.Red);
                                bResult = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bResult;
        }
        #endregion

        /// <summary>
        /// OKボタンで操作完了
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            // Steps in order: field validation, building the new command, rejecting a non-positive
            // corrected speed, rejecting an end time past the chart maximum, and the chart's
            // overlap check. Only after all of these pass is the user told about a speed
            // correction and the dialog closed with true. Each failure shows a message and keeps
            // the dialog open.
            bool bResult = false;

            try
            {
                // 入力内容チェック
                if (this.CheckChildrenValue())
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                bool bJudgeMaxCmdSpeed;

                CCommandData CommandData = this.GetCommandData();
                // The velocity plan can bring the corrected speed down to zero or below, even when
                // the entered speed is within its limits.
                if (CommandData.CorrectionSpeed <= 0)
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_COMMANDEDITDLG_CORRECTSPEED_ZERO"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (CommandData.EndTime > CCommonDef.Chart_Time_Max)
                {
                    // 最大時間を超えた場合終了
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_COMMANDEDITDLG_MAXTIMEOVER"),
                                                  CCommon.DecimalToString(CCommonDef.Chart_Time_Max, 2)
                                                  ), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // 差し替え後指令と重なるドライブデータ取得
                bResult = this.ChartDef.IsCanUpdateDriveData(this.ChartPageInfo, this.CommandData.StartTime, CommandData, out bJudgeMaxCmdSpeed);
                // The overlap check is given the original start time, this.CommandData.StartTime,
                // together with the edited command. When it fails, bJudgeMaxCmdSpeed chooses the
                // message: false means a collision with another drive command, true reuses the
                // maximum-time message.
                if (!bResult)
                {
                    if (!bJudgeMaxCmdSpeed)
                    {
                        // 指令があった場合終了
                        MessageBox.Show(YeResource.GetString("MESSAGE_COMMANDEDITDLG_COLLISIONDRIVE"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_COMMANDEDITDLG_MAXTIMEOVER"),
                                                      CCommon.DecimalToString(CCommonDef.Chart_Time_Max, 2)
                                                      ), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    return;
                }

                // 指令速度が変更された場合メッセージ
                if (CommandData.CorrectionSpeed != CommandData.SpeedReference)
                {
                    // Shown for information only. The edit is still accepted, with the entered
                    // SpeedReference and the computed CorrectionSpeed filled into the message.
                    string strCommandSpeedMessage = YeResource.GetString("MESSAGE_CORRECTION_SPEED");
                    MessageBox.Show(string.Format(   strCommandSpeedMessage,
                                                    CCommon.DecimalToString(CommandData.SpeedReference, 3),
                                                    CCommon.DecimalToString(CommandData.CorrectionSpeed, 3)),
                                                    App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                // Callers read the result with GetCommandData after ShowDialog returns true.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion
	}
}
