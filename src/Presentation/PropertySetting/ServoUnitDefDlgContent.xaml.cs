/*
 * Edits one servo unit definition as property-dialog content. SetPropertyData copies a
 * CServoUnitDef into combo boxes, radio buttons, a check box and text boxes, IsCanOKClose
 * validates what the user typed, and GetPropertyData copies the controls back into the same kind
 * of object. Selection handlers for motor type, command unit and acceleration unit keep the
 * dependent combo items, unit labels and enabled boxes consistent with each other. Each
 * CheckValue_ method parses one box against limits set in the static constructor, paints the box
 * red on failure, restores its remembered background and rewrites the text in normalized form on
 * success, and returns true when the value is wrong.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MAWorks.Data;
using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;


namespace MAWorks.Presentation.PropertySetting
{
    public partial class ServoUnitDefDlgContent : UserControl, IPropertySettingDlgContent
    {
        /// <summary>
        /// Unit number of the definition loaded by SetPropertyData. IsCanOKClose passes it,
        /// together with the typed name, to IsUsedUnitName for the duplicate-name check.
        /// GetPropertyData never writes it back, so it only serves that check.
        /// </summary>
        private int UnitNo;

        /// <summary>
        /// Gate for the confirmation prompt in uiCheckBox_UseServoIO_Unchecked. While it is true,
        /// unchecking the box asks for confirmation, and OK sets it back to false so later unchecks
        /// pass silently. The constructor sets it false, and SetPropertyData sets only the check
        /// box, not this field, so nothing in this class ever sets it to true.
        /// </summary>
        public bool IsUseServoIO;

        /// <summary>
        /// Original background of the name box, captured by the first CheckValue_UnitName call
        /// before any red brush is applied. A later successful check assigns it back, so the box
        /// returns to its normal look once the error is corrected.
        /// </summary>
        private Brush BackgroundBrush_UnitName;

        /// <summary>
        /// Pitch limits, 0.001 to 2147483.647 as set in the static constructor, so a pitch of 0 or
        /// below always fails. Unlike the other limits these two are public.
        /// </summary>
        public static readonly decimal Pitch_Min;

        public static readonly decimal Pitch_Max;

        /// <summary>
        /// Remembered normal background of the pitch box, captured once by CheckValue_Pitch and
        /// reassigned on each successful check.
        /// </summary>
        private Brush BackgroundBrush_Pitch;

        /// <summary>
        /// P-stroke must lie between 0 and 2147483.647 and N-stroke between -2147483.647 and 0, so
        /// each stroke keeps its own sign. CheckValue_Stroke adds the rule that the two can't both
        /// be 0.
        /// </summary>
        private static readonly decimal PStroke_Min;

        private static readonly decimal PStroke_Max;

        /// <summary>
        /// Shared by CheckValue_PStroke and CheckValue_Stroke; whichever of them runs first
        /// captures the original brush.
        /// </summary>
        private Brush BackgroundBrush_PStroke;

        private static readonly decimal NStroke_Min;

        private static readonly decimal NStroke_Max;

        private Brush BackgroundBrush_NStroke;

        /// <summary>
        /// Reduction numerator and denominator are whole numbers from 1 to 1073741824; the lower
        /// bound of 1 keeps the denominator from ever being 0.
        /// </summary>
        private static readonly int ReducationNum_Min;

        private static readonly int ReducationNum_Max;

        private Brush BackgroundBrush_ReducationNum;

        private static readonly int ReducationDen_Min;

        private static readonly int ReducationDen_Max;

        private Brush BackgroundBrush_ReducationDen;

        /// <summary>
        /// Copied from CCommonDef's servo command-speed limits, the same source as CommandSpeed_Min
        /// and CommandSpeed_Max used for the JOG and STEP speeds.
        /// </summary>
        private static readonly decimal OrderSpeed_Min;

        private static readonly decimal OrderSpeed_Max;

        private Brush BackgroundBrush_OrderSpeed;

        /// <summary>
        /// Filter time limits, 0 to 510, checked with one decimal place instead of the three used
        /// by most fields.
        /// </summary>
        private static readonly decimal AVGFilterTime_Min;

        private static readonly decimal AVGFilterTime_Max;

        private Brush BackgroundBrush_AVGFilterTime;

        /// <summary>
        /// Acceleration, deceleration and their time limits all come from CCommonDef. Which pair is
        /// range-checked depends on the selected acceleration unit, as decided in
        /// CheckValue_AccDecParam.
        /// </summary>
        private static readonly decimal Acc_Min;

        private static readonly decimal Acc_Max;

        private static readonly decimal Dec_Min;

        private static readonly decimal Dec_Max;

        private static readonly decimal AccTime_Min;

        private static readonly decimal AccTime_Max;

        private static readonly decimal DecTime_Min;

        private static readonly decimal DecTime_Max;

        /// <summary>
        /// The four acceleration-related brushes are all captured at the top of
        /// CheckValue_AccDecParam before its mode-dependent checks, so each can be restored even
        /// though only one pair is checked per call.
        /// </summary>
        private Brush BackgroundBrush_AccTime;

        private Brush BackgroundBrush_DecTime;

        private Brush BackgroundBrush_Acceleration;

        private Brush BackgroundBrush_Deceleration;

        /// <summary>
        /// Positioning width may be 0, unlike pitch and the distances; the upper limit is
        /// 2147483.647.
        /// </summary>
        private static readonly decimal PSetWidth_Min;

        private static readonly decimal PSetWidth_Max;

        private Brush BackgroundBrush_PSetWidth;

        private static readonly decimal CommandSpeed_Min;

        private static readonly decimal CommandSpeed_Max;

        /// <summary>
        /// JOG and STEP speeds share CommandSpeed_Min and CommandSpeed_Max but keep separate
        /// brushes, because each box is painted independently.
        /// </summary>
        private Brush BackgroundBrush_CommandSpeed_JOG;

        private Brush BackgroundBrush_CommandSpeed_STEP;

        /// <summary>
        /// Both STEP distances share one range, 0.001 to 2147483.647, so the N distance is also
        /// entered as a positive number and 0 fails.
        /// </summary>
        private static readonly decimal Distance_Min;

        private static readonly decimal Distance_Max;

        private Brush BackgroundBrush_DistanceP;

        private Brush BackgroundBrush_DistanceN;

        /// <summary>
        /// Homing, approach and creep speeds each run from 0.001 to 2147483.647.
        /// </summary>
        private static readonly decimal HomingSpeed_Min;

        private static readonly decimal HomingSpeed_Max;

        private Brush BackgroundBrush_HomingSpeed;

        private static readonly decimal ApproachSpeed_Min;

        private static readonly decimal ApproachSpeed_Max;

        private Brush BackgroundBrush_ApproachSpeed;

        private static readonly decimal CreepSpeed_Min;

        private static readonly decimal CreepSpeed_Max;

        /// <summary>
        /// Remembered background of the creep speed box, used by CheckValue_CreepSpeed.
        /// </summary>
        private Brush BackgroundBrush_CreepRate;

        /// <summary>
        /// The only limit pair here open on both sides of zero: -2147483.648 to 2147483.647, so 0
        /// and negative homing distances pass.
        /// </summary>
        private static readonly decimal HomingDistance_Min;

        private static readonly decimal HomingDistance_Max;

        private Brush BackgroundBrush_HomingDistance;

        /// <summary>
        /// Title text supplied through IPropertySettingDlgContent, looked up from the SERVOUNITDEF
        /// resource on every read.
        /// </summary>
        public string PropertyTitle
        {
            get { return YeResource.GetString("SERVOUNITDEF"); }
        }

        /// <summary>
        /// Returns uiPropertyPanel as the panel the interface asks for.
        /// </summary>
        public Panel PropertyPanel
        {
            get { return this.uiPropertyPanel; }
        }

        /// <summary>
        /// Tells the host which help page belongs to this content.
        /// </summary>
        public HelpViewerType HelpType
        {
            get { return HelpViewerType.ServoUnitDefDlg; }
        }

        /// <summary>
        /// Builds the child controls and starts with IsUseServoIO false, so unchecking the Use
        /// Servo IO box shows no prompt unless outside code raises the flag.
        /// </summary>
        public ServoUnitDefDlgContent()
        {
            this.InitializeComponent();

            this.IsUseServoIO = false;
        }

        /// <summary>
        /// Fills the station combo with the station numbers a servo unit may take: 1 through the
        /// controller's ServoUnitMax, minus those held by other servo units in the project.
        /// in_nStationNo, the station of the unit being edited, is never removed, so it stays
        /// selectable. Example: ServoUnitMax 4, servo units on stations 2 and 3, in_nStationNo 3:
        /// the list 1, 2, 3, 4 becomes 1, 3, 4.
        /// </summary>
        public void InitStationNoComboItems(int in_nStationNo)
        {
            DataTable dt = null;
            uint nServoUnitMax = 0;
            List<int> aStationNoList = new List<int>();
            try
            {
                // The selection is cleared before Items.Clear, and the rebuild is bracketed by
                // BeginInit and EndInit. EndInit sits in finally so it runs on the early return
                // for an empty list and after an exception.
                uiComboBox_Station.SelectedIndex = -1;
                uiComboBox_Station.BeginInit();
                uiComboBox_Station.Items.Clear();

                // Controller master data must have at least one row; with none the project file is
                // treated as invalid and an MA exception is thrown.
                dt = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.Controller, null);
                if (dt == null || dt.Rows.Count <= 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }
                // Unboxing needs the cell to hold a uint exactly; any other numeric type throws
                // InvalidCastException. A ServoUnitMax of 0 leaves the list empty and the combo
                // ends with no items.
                nServoUnitMax = (uint)dt.Rows[0]["ServoUnitMax"];
                for (uint i = 0; i < nServoUnitMax; i++)
                {
                    aStationNoList.Add((int)(i + 1));
                }

                // Without project data no station is removed, so all of 1 through ServoUnitMax
                // appear.
                if (CData.GetInstance().ProjectData != null)
                {
                    CProjectData csProjectData = CData.GetInstance().ProjectData;
                    foreach (CUnitDefBase UnitDef in csProjectData.ChartDef.UnitDefList)
                    {
                        if (UnitDef.UnitType == UnitTypes.ServoUnit)
                        {
                            CServoUnitDef csServoUnitDef = UnitDef as CServoUnitDef;
                            // IndexOf guards Remove against a station outside 1..ServoUnitMax or
                            // one already removed by an earlier unit on the same station; each
                            // number is in the list at most once, so a single Remove is enough.
                            if (aStationNoList.IndexOf(csServoUnitDef.StationNo) >= 0 &&
                                in_nStationNo != csServoUnitDef.StationNo)
                            {
                                aStationNoList.Remove(csServoUnitDef.StationNo);
                            }
                        }
                    }
                }

                // With every station taken the combo is left empty; the finally block still calls
                // EndInit.
                if (aStationNoList.Count <= 0)
                {
                    return;
                }

                TextBlock csTrxtBlock = null;
                foreach (int i in aStationNoList)
                {
                    // Each item is a TextBlock whose Tag holds the int station number;
                    // SetStationNo and GetStationNo cast Tag back to int, so any other item type
                    // or Tag would break them.
                    csTrxtBlock = new TextBlock();
                    csTrxtBlock.Text = string.Format("{0}", i);
                    csTrxtBlock.Tag = i;
                    uiComboBox_Station.Items.Add(csTrxtBlock);
                }
            }
            catch (Exception ex)
            {
                // Every method here hands caught exceptions to CMAException.ThrowException in the
                // same way.
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_Station)
                {
                    uiComboBox_Station.EndInit();
                }
            }
        }

        /// <summary>
        /// Selects the item whose Tag equals in_nStationNo. When no item matches, for example a
        /// station no longer offered by InitStationNoComboItems, the selection stays at index -1
        /// and GetStationNo later returns -1.
        /// </summary>
        public void SetStationNo(int in_nStationNo)
        {
            try
            {
                uiComboBox_Station.SelectedIndex = -1;
                foreach (FrameworkElement element in uiComboBox_Station.Items)
                {
                    if (null != element.Tag)
                    {
                        int nTag = (int)element.Tag;
                        if (in_nStationNo != nTag)
                        {
                            continue;
                        }
                        // The index is looked up from the item itself and the loop stops at the
                        // first match.
                        uiComboBox_Station.SelectedIndex = uiComboBox_Station.Items.IndexOf(element);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns the Tag of the selected item, or -1 when nothing is selected; the goto skips
        /// only the cast, and the return still runs.
        /// </summary>
        public int GetStationNo()
        {
            int nStationNo = -1;
            FrameworkElement element = null;
            try
            {
                element = uiComboBox_Station.SelectedItem as FrameworkElement;
                if (null == element)
                {
                    goto Outside;
                }
                nStationNo = (int)element.Tag;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        Outside:
            return nStationNo;
        }

        /// <summary>
        /// Rebuilds the motor type combo with Rotary then Linear, each a TextBlock tagged with its
        /// MotorTypes value. The same Tag convention is what SetMotorType and GetMotorType rely on.
        /// </summary>
        public void InitMotorTypeComboItems()
        {
            TextBlock csTextBlock = null;
            try
            {
                uiComboBox_Type.SelectedIndex = -1;
                uiComboBox_Type.BeginInit();
                uiComboBox_Type.Items.Clear();

                csTextBlock = new TextBlock();
                csTextBlock.Text = YeResource.GetString("MOTORTYPES_ROTARY");
                csTextBlock.Tag = MotorTypes.Rotary;
                uiComboBox_Type.Items.Add(csTextBlock);

                csTextBlock = new TextBlock();
                csTextBlock.Text = YeResource.GetString("MOTORTYPES_LINEAR");
                csTextBlock.Tag = MotorTypes.Linear;
                uiComboBox_Type.Items.Add(csTextBlock);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_Type)
                {
                    uiComboBox_Type.EndInit();
                }
            }
        }

        /// <summary>
        /// Clears the selection, then selects the item tagged with in_MotorType. A value with no
        /// item, such as Unknown, leaves nothing selected, and GetMotorType then reports Unknown.
        /// </summary>
        public void SetMotorType(MotorTypes in_MotorType)
        {
            try
            { 
                uiComboBox_Type.SelectedIndex = -1;
                foreach (FrameworkElement element in uiComboBox_Type.Items)
                {
                    if (null != element.Tag)
                    {
                        MotorTypes nTag = (MotorTypes)element.Tag;
                        if (in_MotorType != nTag)
                        {
                            continue;
                        }
                        uiComboBox_Type.SelectedIndex = uiComboBox_Type.Items.IndexOf(element);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns Unknown when nothing is selected; InitCommandUnitComboItems given Unknown leaves
        /// the command-unit combo empty.
        /// </summary>
        public MotorTypes GetMotorType()
        {
            MotorTypes in_MotorType = MotorTypes.Unknown;
            FrameworkElement element = null;
            try
            {
                element = uiComboBox_Type.SelectedItem as FrameworkElement;
                if (null == element)
                {
                    goto Outside;
                }
                in_MotorType = (MotorTypes)element.Tag;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        Outside:
            return in_MotorType;
        }

        /// <summary>
        /// Offers mm, degree and round for a rotary motor but only mm for a linear one. Any other
        /// type, Unknown included, matches no case, so the combo ends empty. mm is the one unit
        /// present in both lists.
        /// </summary>
        public void InitCommandUnitComboItems(MotorTypes in_MotorType)
        {
            TextBlock csTextBlock = null;
            try
            {
                uiComboBox_CommandUnit.SelectedIndex = -1;
                uiComboBox_CommandUnit.BeginInit();
                uiComboBox_CommandUnit.Items.Clear();

                switch (in_MotorType)
                {
                    case MotorTypes.Rotary:
                        csTextBlock = new TextBlock();
                        csTextBlock.Text = CCommon.GetCommandUnitString(CommandUnits.mm);
                        csTextBlock.Tag = CommandUnits.mm;
                        uiComboBox_CommandUnit.Items.Add(csTextBlock);

                        csTextBlock = new TextBlock();
                        csTextBlock.Text = CCommon.GetCommandUnitString(CommandUnits.degree);
                        csTextBlock.Tag = CommandUnits.degree;
                        uiComboBox_CommandUnit.Items.Add(csTextBlock);

                        csTextBlock = new TextBlock();
                        csTextBlock.Text = CCommon.GetCommandUnitString(CommandUnits.round);
                        csTextBlock.Tag = CommandUnits.round;
                        uiComboBox_CommandUnit.Items.Add(csTextBlock);
                        break;
                    case MotorTypes.Linear:
                        csTextBlock = new TextBlock();
                        csTextBlock.Text = CCommon.GetCommandUnitString(CommandUnits.mm);
                        csTextBlock.Tag = CommandUnits.mm;
                        uiComboBox_CommandUnit.Items.Add(csTextBlock);
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_CommandUnit)
                {
                    uiComboBox_CommandUnit.EndInit();
                }
            }
        }

        /// <summary>
        /// Works only on items already in the combo. Asked for degree while the combo holds the
        /// linear list of mm alone, it finds no match and leaves nothing selected.
        /// </summary>
        public void SetCommandUnit(CommandUnits in_CommandUnit)
        {
            try
            {
                uiComboBox_CommandUnit.SelectedIndex = -1;
                foreach (FrameworkElement element in uiComboBox_CommandUnit.Items)
                {
                    if (null != element.Tag)
                    {
                        CommandUnits nTag = (CommandUnits)element.Tag;
                        if (in_CommandUnit != nTag)
                        {
                            continue;
                        }
                        uiComboBox_CommandUnit.SelectedIndex = uiComboBox_CommandUnit.Items.IndexOf(element);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns Unknown when nothing is selected; UpdateCommandUnitLabels then formats its
        /// labels with whatever GetCommandUnitString gives for Unknown.
        /// </summary>
        public CommandUnits GetCommandUnit()
        {
            CommandUnits nReturnValue = CommandUnits.Unknown;
            FrameworkElement element = null;
            try
            {
                element = uiComboBox_CommandUnit.SelectedItem as FrameworkElement;
                if (null == element)
                {
                    goto Outside;
                }
                nReturnValue = (CommandUnits)element.Tag;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        Outside:
            return nReturnValue;
        }

        /// <summary>
        /// Checks the radio button for Default or Disable. Any other value, such as Unknown,
        /// touches neither button, so whichever was checked before stays checked.
        /// </summary>
        public void SetOTSetting(OTSettings in_OTSetting)
        {
            try
            {
                switch (in_OTSetting)
                {
                    case OTSettings.Default:
                        uiRadio_OTSetting_Default.IsChecked = true;
                        break;
                    case OTSettings.Disable:
                        uiRadio_OTSetting_Disable.IsChecked = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Tests Default first, then Disable, and returns Unknown when neither is checked.
        /// Comparing true with the nullable IsChecked treats a null state as unchecked.
        /// </summary>
        public OTSettings GetOTSetting()
        {
            OTSettings in_OTSetting = OTSettings.Unknown;
            try
            {
                if (true == uiRadio_OTSetting_Default.IsChecked)
                {
                    in_OTSetting = OTSettings.Default;
                }
                else if (true == uiRadio_OTSetting_Disable.IsChecked)
                {
                    in_OTSetting = OTSettings.Disable;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return in_OTSetting;
        }

        /// <summary>
        /// Builds two entries: seconds, and a rate entry whose text comes from the UNIT_PER_SECX2
        /// format filled with in_CommandUnit's text. UpdateCommandUnitLabels later rewrites that
        /// second entry in place when the command unit changes.
        /// </summary>
        public void InitAccelerationUnitComboItems(CommandUnits in_CommandUnit)
        {
            TextBlock csTextBlock = null;
            try
            {
                uiComboBox_AccelerationUnit.SelectedIndex = -1;
                uiComboBox_AccelerationUnit.BeginInit();
                uiComboBox_AccelerationUnit.Items.Clear();

                csTextBlock = new TextBlock();
                csTextBlock.Text = YeResource.GetString("UNIT_SEC");
                csTextBlock.Tag = AccelerationUnits.sec;
                uiComboBox_AccelerationUnit.Items.Add(csTextBlock);

                csTextBlock = new TextBlock();
                csTextBlock.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(in_CommandUnit));
                csTextBlock.Tag = AccelerationUnits.CommandUnit_per_secX2;
                uiComboBox_AccelerationUnit.Items.Add(csTextBlock);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_AccelerationUnit)
                {
                    uiComboBox_AccelerationUnit.EndInit();
                }
            }
        }

        /// <summary>
        /// Same Tag-matching pattern as SetMotorType; an acceleration unit with no item leaves the
        /// selection at -1.
        /// </summary>
        public void SetAccelerationUnit(AccelerationUnits in_AccelerationUnit)
        {
            try
            {
                uiComboBox_AccelerationUnit.SelectedIndex = -1;
                foreach (FrameworkElement element in uiComboBox_AccelerationUnit.Items)
                {
                    if (null != element.Tag)
                    {
                        AccelerationUnits nTag = (AccelerationUnits)element.Tag;
                        if (in_AccelerationUnit != nTag)
                        {
                            continue;
                        }
                        uiComboBox_AccelerationUnit.SelectedIndex = uiComboBox_AccelerationUnit.Items.IndexOf(element);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns Unknown when nothing is selected. CheckValue_AccDecParam treats Unknown like the
        /// rate unit, because it only branches on sec.
        /// </summary>
        public AccelerationUnits GetAccelerationUnit()
        {
            AccelerationUnits nReturnValue = AccelerationUnits.Unknown;
            FrameworkElement element = null;
            try
            {
                element = uiComboBox_AccelerationUnit.SelectedItem as FrameworkElement;
                if (null == element)
                {
                    goto Outside;
                }
                nReturnValue = (AccelerationUnits)element.Tag;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        Outside:
            return nReturnValue;
        }

        //------------------------------------------------
        // Event : ComboBox SelectionChanged (Motor Type)
        //------------------------------------------------
        private void uiComboBox_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each motor type change rebuilds the command-unit list for the new type. If
                // nothing is selected the type is Unknown and the list ends empty.
                MotorTypes type = GetMotorType();
                InitCommandUnitComboItems(type);
                // mm is chosen because both the rotary and the linear list contain it, so a known
                // type never leaves the command unit unselected here.
                SetCommandUnit(CommandUnits.mm);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        //--------------------------------------------------
        // Event : ComboBox SelectionChanged (Command Unit)
        //--------------------------------------------------
        private void uiComboBox_CommandUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Labels are refreshed for every unit, Unknown included; only the pitch handling
                // below depends on the unit value.
                UpdateCommandUnitLabels();

                switch (GetCommandUnit())
                {
                    case CommandUnits.mm:
                        uiTextBox_Pitch.IsEnabled = true;
                        break;
                    // Degree locks the pitch at 360.000 and round at 1.000 and disables the box,
                    // so the fixed text passes CheckValue_Pitch and is saved as typed. Back on mm
                    // the box is enabled again but keeps the fixed text until the user edits it.
                    // Unknown matches no case and leaves the box unchanged.
                    case CommandUnits.degree:
                        uiTextBox_Pitch.IsEnabled = false;
                        uiTextBox_Pitch.Text = "360.000";
                        break;
                    case CommandUnits.round:
                        uiTextBox_Pitch.IsEnabled = false;
                        uiTextBox_Pitch.Text = "1.000";
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Rewrites every unit label from the current command unit: the plain unit for lengths, the
        /// UNIT_PER_SEC format for speeds and the UNIT_PER_SECX2 format for acceleration and
        /// deceleration.
        /// </summary>
        public void UpdateCommandUnitLabels()
        {
            try
            {
                CommandUnits unit = GetCommandUnit();

                MotorTypes type = GetMotorType();
                // A linear motor labels pitch with UNIT_UM instead of the command unit, so its
                // pitch unit differs from the stroke and distance fields; a rotary or unknown type
                // uses the command unit.
                if (type == MotorTypes.Linear)
                    uiLabel_Pitch_Unit.Text = YeResource.GetString("UNIT_UM");
                else
                    uiLabel_Pitch_Unit.Text = CCommon.GetCommandUnitString(unit);

                uiLabel_PStroke_Unit.Text = CCommon.GetCommandUnitString(unit);
                uiLabel_NStroke_Unit.Text = CCommon.GetCommandUnitString(unit);
                uiLabel_OrderSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                TextBlock element = null;
                // Only the rate entry of the acceleration combo is changed, and its text is set in
                // place rather than rebuilding the list, so the current acceleration unit
                // selection is kept.
                foreach (FrameworkElement curElement in uiComboBox_AccelerationUnit.Items)
                {
                    element = curElement as TextBlock;
                    if (null != element && null != element.Tag)
                    {
                        AccelerationUnits nTag = (AccelerationUnits)element.Tag;
                        if (nTag == AccelerationUnits.CommandUnit_per_secX2)
                        {
                            element.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(unit));
                        }
                    }
                }
                uiLabel_Acceleration_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(unit));
                uiLabel_Deceleration_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SECX2"), CCommon.GetCommandUnitString(unit));
                uiLabel_PSetWidth_Unit.Text = CCommon.GetCommandUnitString(unit);
                uiLabel_CommandSpeed_JOG_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                uiLabel_CommandSpeed_STEP_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                uiLabel_DistanceP_Unit.Text = CCommon.GetCommandUnitString(unit);
                uiLabel_DistanceN_Unit.Text = CCommon.GetCommandUnitString(unit);
                uiLabel_HomingSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                uiLabel_ApproachSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                uiLabel_CreepSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(unit));
                uiLabel_HomingDistance_Unit.Text = CCommon.GetCommandUnitString(unit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        //---------------------------------------------------------
        // Event : ComboBox SelectionChanged (Acceleration Unit)
        //---------------------------------------------------------
        private void uiComboBox_AccelerationUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Enables one pair of boxes and disables the other: times for sec, rates for
                // CommandUnit_per_secX2. Unknown, meaning nothing selected, changes neither pair.
                // CheckValue_AccDecParam makes the same choice of which pair to check, and only
                // paints the enabled box of a pair red.
                AccelerationUnits unit = GetAccelerationUnit();

                switch (unit)
                {
                    case AccelerationUnits.sec:
                        this.uiTextBox_AccTime.IsEnabled = true;
                        this.uiTextBox_DecTime.IsEnabled = true;
                        this.uiTextBox_Acceleration.IsEnabled = false;
                        this.uiTextBox_Deceleration.IsEnabled = false;
                        break;
                    case AccelerationUnits.CommandUnit_per_secX2:
                        this.uiTextBox_AccTime.IsEnabled = false;
                        this.uiTextBox_DecTime.IsEnabled = false;
                        this.uiTextBox_Acceleration.IsEnabled = true;
                        this.uiTextBox_Deceleration.IsEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        //-----------------
        // Event : CheckBox Unchecked (Use Servo IO)
        //-----------------
        private void uiCheckBox_UseServoIO_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // No prompt unless IsUseServoIO is true; otherwise the uncheck is simply accepted.
                if (false == this.IsUseServoIO)
                {
                    return;
                }
                // OK accepts the uncheck and clears IsUseServoIO, so unchecking again later no
                // longer prompts.
                MessageBoxResult mbresult = MessageBox.Show(YeResource.GetString("MESSAGE_SERVOUNITDEF_DELETESERVOIO"), App.GetTitle(), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (MessageBoxResult.OK != mbresult)
                {
                    // Cancel puts the check back. Setting IsChecked to true raises Checked rather
                    // than Unchecked, so this handler does not run again.
                    this.uiCheckBox_UseServoIO.IsChecked = true;
                    return;
                }
                this.IsUseServoIO = false;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Runs every field check in turn without stopping at the first failure, so one pass paints
        /// every invalid box red. Returns true when at least one check failed, the opposite sense
        /// of a validity test. Some checks run twice: CheckValue_Stroke repeats the two stroke
        /// checks and CheckValue_AccDecParam repeats the order speed check, so one bad field can
        /// add 2 to nErrorCount; only whether it exceeds 0 matters.
        /// </summary>
        public bool CheckValue()
        {
            int nErrorCount = 0;
            try
            {
                //-----------------
                // Check : Name
                //-----------------
                if (CheckValue_UnitName())
                {
                    nErrorCount++;
                }

                //-----------------
                // Check : Pitch
                //-----------------
                if (CheckValue_Pitch())
                {
                    nErrorCount++;
                }
                if (CheckValue_PStroke())
                {
                    nErrorCount++;
                }
                if (CheckValue_NStroke())
                {
                    nErrorCount++;
                }
                // Runs after the single stroke checks; it only adds an error when both strokes are
                // valid yet both 0.
                if (CheckValue_Stroke())
                {
                    nErrorCount++;
                }

                //-----------------
                // Check : Reducation
                //-----------------
                if (CheckValue_ReducationNum())
                {
                    nErrorCount++;
                }
                if (CheckValue_ReducationDen())
                {
                    nErrorCount++;
                }

                //-----------------
                // Check : Speed,Acceleration/Deceleration
                //-----------------
                if (CheckValue_OrderSpeed())
                {
                    nErrorCount++;
                }
                if (CheckValue_AVGFilterTime())
                {
                    nErrorCount++;
                }
                // Placed after CheckValue_OrderSpeed, which it calls again because its cross-check
                // parses the order speed text.
                if (CheckValue_AccDecParam())
                {
                    nErrorCount++;
                }
                if (CheckValue_PSetWidth())
                {
                    nErrorCount++;
                }

                //-----------------
                // Check : ManualOperationParam
                //-----------------
                if (CheckValue_CommandSpeed_JOG())
                {
                    nErrorCount++;
                }
                if (CheckValue_CommandSpeed_STEP())
                {
                    nErrorCount++;
                }
                if (CheckValue_DistanceP())
                {
                    nErrorCount++;
                }
                if (CheckValue_DistanceN())
                {
                    nErrorCount++;
                }
                if (CheckValue_HomingSpeed())
                {
                    nErrorCount++;
                }
                if (CheckValue_ApproachSpeed())
                {
                    nErrorCount++;
                }
                if (CheckValue_CreepSpeed())
                {
                    nErrorCount++;
                }
                if (CheckValue_HomingDistance())
                {
                    nErrorCount++;
                }

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (0 < nErrorCount);
        }

        /// <summary>
        /// Any non-empty name passes and empty text fails; whether the name is already taken is
        /// checked separately in IsCanOKClose.
        /// </summary>
        private bool CheckValue_UnitName()
        {
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : UnitName
                //-----------------
                if (null == this.BackgroundBrush_UnitName)
                {
                    // The brush is captured only on the first call, while the box still shows its
                    // own background, so a red brush is never saved as the normal one.
                    this.BackgroundBrush_UnitName = uiTextBox_UnitName.Background;
                }
                if (0 < uiTextBox_UnitName.Text.Length)
                {
                    uiTextBox_UnitName.Background = this.BackgroundBrush_UnitName;
                }
                else
                {
                    uiTextBox_UnitName.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Pitch must parse with three decimals and lie in 0.001..2147483.647, so 0 or a negative
        /// pitch fails. On success the text is rewritten by DecimalToString with the same 3 digits
        /// SetPropertyData uses, and GetPropertyData later parses that rewritten text.
        /// </summary>
        private bool CheckValue_Pitch()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : Pitch
                //-----------------
                if (null == this.BackgroundBrush_Pitch)
                {
                    this.BackgroundBrush_Pitch = uiTextBox_Pitch.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_Pitch.Text,3,out nValue) &&
                    Pitch_Min <= nValue && nValue <= Pitch_Max)
                {
                    uiTextBox_Pitch.Background = this.BackgroundBrush_Pitch;
                    uiTextBox_Pitch.Text = CCommon.DecimalToString(nValue,3);
                }
                else
                {
                    uiTextBox_Pitch.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Accepts 0 through 2147483.647; an entry of -5 fails because PStroke_Min is 0.
        /// </summary>
        private bool CheckValue_PStroke()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : P-Stroke
                //-----------------
                if (null == this.BackgroundBrush_PStroke)
                {
                    this.BackgroundBrush_PStroke = uiTextBox_PStroke.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_PStroke.Text, 3, out nValue) &&
                    PStroke_Min <= nValue && nValue <= PStroke_Max)
                {
                    uiTextBox_PStroke.Background = this.BackgroundBrush_PStroke;
                    uiTextBox_PStroke.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_PStroke.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Mirror of the P-stroke check over -2147483.647 through 0: 5 fails and -5 passes.
        /// </summary>
        private bool CheckValue_NStroke()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : N-Stroke
                //-----------------
                if (null == this.BackgroundBrush_NStroke)
                {
                    this.BackgroundBrush_NStroke = uiTextBox_NStroke.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_NStroke.Text, 3, out nValue) &&
                    NStroke_Min <= nValue && nValue <= NStroke_Max)
                {
                    uiTextBox_NStroke.Background = this.BackgroundBrush_NStroke;
                    uiTextBox_NStroke.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_NStroke.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Cross-check of both strokes: they can't both be 0. Example: P 0 and N 0 paint both boxes
        /// red and fail, while P 0 and N -10 pass. When either single check fails this returns
        /// false, since that error is already counted by the single check.
        /// </summary>
        private bool CheckValue_Stroke()
        {
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : P-Stroke / N-Stroke
                //-----------------
                if (null == this.BackgroundBrush_PStroke)
                {
                    this.BackgroundBrush_PStroke = uiTextBox_PStroke.Background;
                }
                if (null == this.BackgroundBrush_NStroke)
                {
                    this.BackgroundBrush_NStroke = uiTextBox_NStroke.Background;
                }
                // The || stops after a failing P-stroke check, so here the N-stroke check runs
                // only when P passed. On success both single checks rewrote their text, so
                // decimal.Parse below reads the values they just formatted.
                if (!(CheckValue_PStroke() || CheckValue_NStroke()))
                {
                    if (0 != decimal.Parse(uiTextBox_PStroke.Text) ||
                        0 != decimal.Parse(uiTextBox_NStroke.Text))
                    {
                        uiTextBox_PStroke.Background = this.BackgroundBrush_PStroke;
                        uiTextBox_NStroke.Background = this.BackgroundBrush_NStroke;
                    }
                    else
                    {
                        uiTextBox_PStroke.Background = new SolidColorBrush(Colors.Red);
                        uiTextBox_NStroke.Background = new SolidColorBrush(Colors.Red);
                        bIsError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bIsError;
        }

        /// <summary>
        /// Whole number from 1 to 1073741824; int.TryParse rejects fractions such as 1.5 and values
        /// beyond int range. On success the text is rewritten by ToString, so 007 becomes 7.
        /// </summary>
        private bool CheckValue_ReducationNum()
        {
            int nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : ReducationNum
                //-----------------
                if (null == this.BackgroundBrush_ReducationNum)
                {
                    this.BackgroundBrush_ReducationNum = uiTextBox_ReducationNum.Background;
                }
                if (int.TryParse(uiTextBox_ReducationNum.Text, out nValue) &&
                    ReducationNum_Min <= nValue && nValue <= ReducationNum_Max)
                {
                    uiTextBox_ReducationNum.Background = this.BackgroundBrush_ReducationNum;
                    uiTextBox_ReducationNum.Text = nValue.ToString();
                }
                else
                {
                    uiTextBox_ReducationNum.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bIsError;
        }

        /// <summary>
        /// Same rule as the numerator; the minimum of 1 keeps the denominator away from 0.
        /// </summary>
        private bool CheckValue_ReducationDen()
        {
            int nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : ReducationDen
                //-----------------
                if (null == this.BackgroundBrush_ReducationDen)
                {
                    this.BackgroundBrush_ReducationDen = uiTextBox_ReducationDen.Background;
                }
                if (int.TryParse(uiTextBox_ReducationDen.Text, out nValue) &&
                    ReducationDen_Min <= nValue && nValue <= ReducationDen_Max)
                {
                    uiTextBox_ReducationDen.Background = this.BackgroundBrush_ReducationDen;
                    uiTextBox_ReducationDen.Text = nValue.ToString();
                }
                else
                {
                    uiTextBox_ReducationDen.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bIsError;
        }

        /// <summary>
        /// Range comes from CCommonDef's servo command-speed limits. CheckValue_AccDecParam calls
        /// this again and then parses the text it leaves.
        /// </summary>
        private bool CheckValue_OrderSpeed()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : OrderSpeed
                //-----------------
                if (null == this.BackgroundBrush_OrderSpeed)
                {
                    this.BackgroundBrush_OrderSpeed = uiTextBox_OrderSpeed.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_OrderSpeed.Text, 3, out nValue) &&
                    OrderSpeed_Min <= nValue && nValue <= OrderSpeed_Max)
                {
                    uiTextBox_OrderSpeed.Background = this.BackgroundBrush_OrderSpeed;
                    uiTextBox_OrderSpeed.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_OrderSpeed.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// One decimal place instead of three, and 0 through 510 inclusive, so 0 is an allowed
        /// filter time.
        /// </summary>
        private bool CheckValue_AVGFilterTime()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : AVGFilterTime
                //-----------------
                if (null == this.BackgroundBrush_AVGFilterTime)
                {
                    this.BackgroundBrush_AVGFilterTime = uiTextBox_AVGFilterTime.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_AVGFilterTime.Text, 1, out nValue) &&
                    AVGFilterTime_Min <= nValue && nValue <= AVGFilterTime_Max)
                {
                    uiTextBox_AVGFilterTime.Background = this.BackgroundBrush_AVGFilterTime;
                    uiTextBox_AVGFilterTime.Text = CCommon.DecimalToString(nValue, 1);
                }
                else
                {
                    uiTextBox_AVGFilterTime.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return bIsError;
        }

        /// <summary>
        /// Validates acceleration and deceleration in two stages. First it range-checks the pair
        /// the acceleration unit enables: AccTime and DecTime with two decimals for sec, otherwise
        /// Acceleration and Deceleration with three. Then, if the order speed is valid, each side
        /// that passed goes to CCommon.GetAccInfo or GetDecInfo with the order speed and unit; a
        /// failing code paints the enabled box red, and OK writes both the time and the rate values
        /// back from the ref arguments.
        /// </summary>
        private bool CheckValue_AccDecParam()
        {
            bool bIsError = false;
            bool bIsAccParamOK = false;
            bool bIsDecParamOK = false;
            decimal nAcc = 0;
            decimal nDec = 0;
            decimal nAccTime = 0;
            decimal nDecTime = 0;
            try
            {
                //-----------------
                // Check : AccDec Param
                //-----------------
                if (null == this.BackgroundBrush_AccTime)
                {
                    this.BackgroundBrush_AccTime = uiTextBox_AccTime.Background;
                }
                if (null == this.BackgroundBrush_DecTime)
                {
                    this.BackgroundBrush_DecTime = uiTextBox_DecTime.Background;
                }
                if (null == this.BackgroundBrush_Acceleration)
                {
                    this.BackgroundBrush_Acceleration = uiTextBox_Acceleration.Background;
                }
                if (null == this.BackgroundBrush_Deceleration)
                {
                    this.BackgroundBrush_Deceleration = uiTextBox_Deceleration.Background;
                }

                // Any unit other than sec, Unknown included, takes the rate branch.
                if (AccelerationUnits.sec == GetAccelerationUnit())
                {
                    //-----------------
                    // AccTime
                    //-----------------
                    if (CCommon.TryParseDecimal(uiTextBox_AccTime.Text, 2, out nAccTime) && 
                        AccTime_Min <= nAccTime && nAccTime <= AccTime_Max)
                    {
                        // Marks that the acceleration side parsed and is in range, which is the
                        // condition for the GetAccInfo call further down.
                        bIsAccParamOK = true;
                        uiTextBox_AccTime.Background = this.BackgroundBrush_AccTime;
                        uiTextBox_AccTime.Text = CCommon.DecimalToString(nAccTime, 2);
                    }
                    else
                    {
                        uiTextBox_AccTime.Background = new SolidColorBrush(Colors.Red);
                        bIsError = true;
                    }

                    //-----------------
                    // DecTime
                    //-----------------
                    if (CCommon.TryParseDecimal(uiTextBox_DecTime.Text, 2, out nDecTime) && 
                        DecTime_Min <= nDecTime && nDecTime <= DecTime_Max)
                    {
                        bIsDecParamOK = true;
                        uiTextBox_DecTime.Background = this.BackgroundBrush_DecTime;
                        uiTextBox_DecTime.Text = CCommon.DecimalToString(nDecTime, 2);
                    }
                    else
                    {
                        uiTextBox_DecTime.Background = new SolidColorBrush(Colors.Red);
                        bIsError = true;
                    }
                }
                else
                {
                    //-----------------
                    // Acceleration
                    //-----------------
                    if (CCommon.TryParseDecimal(uiTextBox_Acceleration.Text, 3, out nAcc) && 
                        Acc_Min <= nAcc && nAcc <= Acc_Max)
                    {
                        bIsAccParamOK = true;
                        uiTextBox_Acceleration.Background = this.BackgroundBrush_Acceleration;
                        uiTextBox_Acceleration.Text = CCommon.DecimalToString(nAcc, 3);
                    }
                    else
                    {
                        uiTextBox_Acceleration.Background = new SolidColorBrush(Colors.Red);
                        bIsError = true;
                    }

                    //-----------------
                    // Deceleration
                    //-----------------
                    if (CCommon.TryParseDecimal(uiTextBox_Deceleration.Text, 3, out nDec) && 
                        Dec_Min <= nDec && nDec <= Dec_Max)
                    {
                        bIsDecParamOK = true;
                        uiTextBox_Deceleration.Background = this.BackgroundBrush_Deceleration;
                        uiTextBox_Deceleration.Text = CCommon.DecimalToString(nDec, 3);
                    }
                    else
                    {
                        uiTextBox_Deceleration.Background = new SolidColorBrush(Colors.Red);
                        bIsError = true;
                    }

                }

                // The cross-check below parses the order speed text, so an invalid order speed
                // ends the method here with only the range results; CheckValue counts the order
                // speed error through its own call.
                if (true == CheckValue_OrderSpeed())
                {
                    goto Outdise;
                }

                //-----------------
                // Check : ConstSpeedMinimumTime
                //-----------------
                if (true == bIsAccParamOK)
                {
                    // In sec mode nAcc is still 0 and nAccTime holds the parsed time; in rate mode
                    // it is the reverse. Whatever GetAccInfo leaves in both ref arguments is
                    // written back on OK.
                    if (CCommon.GetAccInfo(decimal.Parse(uiTextBox_OrderSpeed.Text),
                                           GetAccelerationUnit(),
                                           ref nAcc, ref nAccTime) != MAWErrorCode.OK)
                    {
                        //-----------
                        // NG
                        //-----------
                        if (uiTextBox_AccTime.IsEnabled)
                        {
                            uiTextBox_AccTime.Background = new SolidColorBrush(Colors.Red);
                        }
                        if (uiTextBox_Acceleration.IsEnabled)
                        {
                            uiTextBox_Acceleration.Background = new SolidColorBrush(Colors.Red);
                        }

                        bIsError = true;
                    }
                    else
                    {
                        //-----------
                        // OK
                        //-----------
                        uiTextBox_AccTime.Background = this.BackgroundBrush_AccTime;
                        // Both boxes are rewritten, the disabled one included, which is what lets
                        // IsCanOKClose parse all four time and rate boxes in either mode.
                        uiTextBox_AccTime.Text = CCommon.DecimalToString(nAccTime, 2);
                        uiTextBox_Acceleration.Background = this.BackgroundBrush_Acceleration;
                        uiTextBox_Acceleration.Text = CCommon.DecimalToString(nAcc, 3);
                    }
                }
                // Same sequence for deceleration with GetDecInfo, independent of whether the
                // acceleration side passed.
                if (true == bIsDecParamOK)
                {
                    if (CCommon.GetDecInfo(decimal.Parse(uiTextBox_OrderSpeed.Text),
                                           GetAccelerationUnit(),
                                           ref nDec, ref nDecTime) != MAWErrorCode.OK)
                    {
                        //-----------
                        // NG
                        //-----------
                        if (uiTextBox_DecTime.IsEnabled)
                        {
                            uiTextBox_DecTime.Background = new SolidColorBrush(Colors.Red);
                        }
                        if (uiTextBox_Deceleration.IsEnabled)
                        {
                            uiTextBox_Deceleration.Background = new SolidColorBrush(Colors.Red);
                        }

                        bIsError = true;
                    }
                    else
                    {
                        //-----------
                        // OK
                        //-----------
                        uiTextBox_DecTime.Background = this.BackgroundBrush_DecTime;
                        uiTextBox_DecTime.Text = CCommon.DecimalToString(nDecTime, 2);
                        uiTextBox_Deceleration.Background = this.BackgroundBrush_Deceleration;
                        uiTextBox_Deceleration.Text = CCommon.DecimalToString(nDec, 3);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        // Reached both from the early order-speed exit and by falling through after the
        // cross-checks.
        Outdise:
            return bIsError;
        }

        /// <summary>
        /// Width from 0 to 2147483.647, three decimals; 0 is accepted.
        /// </summary>
        private bool CheckValue_PSetWidth()
        {
            decimal nValue = 0;
            bool bIsError = false;
            try
            {
                //-----------------
                // Check : PSetWidth
                //-----------------
                if (null == this.BackgroundBrush_PSetWidth)
                {
                    this.BackgroundBrush_PSetWidth = uiTextBox_PSetWidth.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_PSetWidth.Text, 3, out nValue) && 
                    PSetWidth_Min <= nValue && 
                    nValue <= PSetWidth_Max)
                {
                    uiTextBox_PSetWidth.Background = this.BackgroundBrush_PSetWidth;
                    uiTextBox_PSetWidth.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_PSetWidth.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Same command-speed range as the order speed; the STEP speed check below repeats this
        /// with its own box and brush.
        /// </summary>
        private bool CheckValue_CommandSpeed_JOG()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : CommandSpeed_JOG
                //-----------------
                if (null == this.BackgroundBrush_CommandSpeed_JOG)
                {
                    this.BackgroundBrush_CommandSpeed_JOG = uiTextBox_CommandSpeed_JOG.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_CommandSpeed_JOG.Text, 3, out nValue) && 
                    CommandSpeed_Min <= nValue && nValue <= CommandSpeed_Max)
                {
                    uiTextBox_CommandSpeed_JOG.Background = this.BackgroundBrush_CommandSpeed_JOG;
                    uiTextBox_CommandSpeed_JOG.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_CommandSpeed_JOG.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        private bool CheckValue_CommandSpeed_STEP()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : CommandSpeed_STEP
                //-----------------
                if (null == this.BackgroundBrush_CommandSpeed_STEP)
                {
                    this.BackgroundBrush_CommandSpeed_STEP = uiTextBox_CommandSpeed_STEP.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_CommandSpeed_STEP.Text, 3, out nValue) && 
                    CommandSpeed_Min <= nValue && nValue <= CommandSpeed_Max)
                {
                    uiTextBox_CommandSpeed_STEP.Background = this.BackgroundBrush_CommandSpeed_STEP;
                    uiTextBox_CommandSpeed_STEP.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_CommandSpeed_STEP.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// The 0.001 minimum means a STEP distance of 0 fails.
        /// </summary>
        private bool CheckValue_DistanceP()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : Distance_P
                //-----------------
                if (null == this.BackgroundBrush_DistanceP)
                {
                    this.BackgroundBrush_DistanceP = uiTextBox_DistanceP.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_DistanceP.Text, 3, out nValue) && 
                    Distance_Min <= nValue && nValue <= Distance_Max)
                {
                    uiTextBox_DistanceP.Background = this.BackgroundBrush_DistanceP;
                    uiTextBox_DistanceP.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_DistanceP.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// The negative-direction distance is still entered as a positive number: -5 fails against
        /// Distance_Min of 0.001.
        /// </summary>
        private bool CheckValue_DistanceN()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : Distance_N
                //-----------------
                if (null == this.BackgroundBrush_DistanceN)
                {
                    this.BackgroundBrush_DistanceN = uiTextBox_DistanceN.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_DistanceN.Text, 3, out nValue) && 
                    Distance_Min <= nValue && nValue <= Distance_Max)
                {
                    uiTextBox_DistanceN.Background = this.BackgroundBrush_DistanceN;
                    uiTextBox_DistanceN.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_DistanceN.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// 0.001 through 2147483.647, so a homing speed of 0 fails.
        /// </summary>
        private bool CheckValue_HomingSpeed()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : HomingSpeed
                //-----------------
                if (null == this.BackgroundBrush_HomingSpeed)
                {
                    this.BackgroundBrush_HomingSpeed = uiTextBox_HomingSpeed.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_HomingSpeed.Text, 3, out nValue) && 
                    HomingSpeed_Min <= nValue && nValue <= HomingSpeed_Max)
                {
                    uiTextBox_HomingSpeed.Background = this.BackgroundBrush_HomingSpeed;
                    uiTextBox_HomingSpeed.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_HomingSpeed.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Same range and three-decimal rule as the homing speed.
        /// </summary>
        private bool CheckValue_ApproachSpeed()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : ApproachSpeed
                //-----------------
                if (null == this.BackgroundBrush_ApproachSpeed)
                {
                    this.BackgroundBrush_ApproachSpeed = uiTextBox_ApproachSpeed.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_ApproachSpeed.Text, 3, out nValue) && 
                    ApproachSpeed_Min <= nValue && nValue <= ApproachSpeed_Max)
                {
                    uiTextBox_ApproachSpeed.Background = this.BackgroundBrush_ApproachSpeed;
                    uiTextBox_ApproachSpeed.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_ApproachSpeed.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Uses BackgroundBrush_CreepRate for the creep speed box; range 0.001 through 2147483.647.
        /// </summary>
        private bool CheckValue_CreepSpeed()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : CreepSpeed
                //-----------------
                if (null == this.BackgroundBrush_CreepRate)
                {
                    this.BackgroundBrush_CreepRate = uiTextBox_CreepSpeed.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_CreepSpeed.Text, 3, out nValue) && 
                    CreepSpeed_Min <= nValue && nValue <= CreepSpeed_Max)
                {
                    uiTextBox_CreepSpeed.Background = this.BackgroundBrush_CreepRate;
                    uiTextBox_CreepSpeed.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_CreepSpeed.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        /// <summary>
        /// Unlike every other check here, 0 and negative values pass: the range is -2147483.648 to
        /// 2147483.647.
        /// </summary>
        private bool CheckValue_HomingDistance()
        {
            bool bIsError = false;
            decimal nValue = 0;
            try
            {
                //-----------------
                // Check : HomingDistance
                //-----------------
                if (null == this.BackgroundBrush_HomingDistance)
                {
                    this.BackgroundBrush_HomingDistance = uiTextBox_HomingDistance.Background;
                }
                if (CCommon.TryParseDecimal(uiTextBox_HomingDistance.Text, 3, out nValue) && 
                    HomingDistance_Min <= nValue && nValue <= HomingDistance_Max)
                {
                    uiTextBox_HomingDistance.Background = this.BackgroundBrush_HomingDistance;
                    uiTextBox_HomingDistance.Text = CCommon.DecimalToString(nValue, 3);
                }
                else
                {
                    uiTextBox_HomingDistance.Background = new SolidColorBrush(Colors.Red);
                    bIsError = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bIsError;
        }

        //----------------------------------
        // SetPropertyData / IsCanOKClose / GetPropertyData

        public void SetPropertyData(object in_PropertyData)
        {
            try
            {
                // in_PropertyData must be a CServoUnitDef; anything else, null included, throws
                // PARAM_ERR.
                CServoUnitDef csUnitDef = in_PropertyData as CServoUnitDef;
                if (null == csUnitDef)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                //--------------------
                // Add Combo Items
                //--------------------
                InitStationNoComboItems(csUnitDef.StationNo);

                //--------------------
                // Set Unit Data
                //--------------------
                //----- StationNo
                this.SetStationNo(csUnitDef.StationNo);

                //----- UnitName
                uiTextBox_UnitName.Text = csUnitDef.UnitName;
                // Kept only for IsCanOKClose's duplicate-name check.
                this.UnitNo = csUnitDef.UnitNo;

                //----- Type
                InitMotorTypeComboItems();
                // Order matters: the motor type is selected before SetCommandUnit, which only
                // selects among items already in the command-unit combo. InitCommandUnitComboItems
                // is called only from uiComboBox_Type_SelectionChanged, so the stored unit is
                // found only when that handler has refilled the list for this type. Pitch is
                // written after the command unit, so the stored pitch replaces any fixed value the
                // command-unit handler put in the box.
                SetMotorType(csUnitDef.MotorType);

                //----- Command Unit
                SetCommandUnit(csUnitDef.CommandUnit);
                

                //----- Pitch
                uiTextBox_Pitch.Text = CCommon.DecimalToString(csUnitDef.Pitch, 3);
                //----- P-Stroke
                uiTextBox_PStroke.Text = CCommon.DecimalToString(csUnitDef.PStroke, 3);
                //----- N-Storke
                uiTextBox_NStroke.Text = CCommon.DecimalToString(csUnitDef.NStroke, 3);
                //----- Reducation Num
                uiTextBox_ReducationNum.Text = csUnitDef.ReducationNum.ToString();
                //----- Reducation Den
                uiTextBox_ReducationDen.Text = csUnitDef.ReducationDen.ToString();

                //----- UseServoIO
                uiCheckBox_UseServoIO.IsChecked = csUnitDef.IsUseServoIO;

                //----- OTSetting
                this.SetOTSetting(csUnitDef.OTSetting);

                //--------------------
                // Set Speed,Acceleration/Deceleration Data
                //--------------------
                //----- OrderSpeed
                uiTextBox_OrderSpeed.Text = CCommon.DecimalToString(csUnitDef.OrderSpeed, 3);

                //----- AVGFilterTime
                uiTextBox_AVGFilterTime.Text = CCommon.DecimalToString(csUnitDef.AVGFilterTime, 1);

                //----- AccelerationUnit
                InitAccelerationUnitComboItems(csUnitDef.CommandUnit);
                // The list is built with the stored command unit so the rate entry names it, and
                // SetAccelerationUnit has to follow this Init call because it selects among
                // existing items.
                SetAccelerationUnit(csUnitDef.AccelerationUnit);

                //----- AccTime
                uiTextBox_AccTime.Text = CCommon.DecimalToString(csUnitDef.AccTime, 2);
                //----- DecTime
                uiTextBox_DecTime.Text = CCommon.DecimalToString(csUnitDef.DecTime, 2);
                //----- Acceleration
                uiTextBox_Acceleration.Text = CCommon.DecimalToString(csUnitDef.Acceleration, 3);
                //----- Deceleration
                uiTextBox_Deceleration.Text = CCommon.DecimalToString(csUnitDef.Deceleration, 3);
                //----- PSetWidth
                uiTextBox_PSetWidth.Text = CCommon.DecimalToString(csUnitDef.PSetWidth, 3);


                //--------------------
                // Set ManualOperationParam
                //--------------------
                //----- CommandSpeed_JOG
                uiTextBox_CommandSpeed_JOG.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.JOGSpeed, 3);
                //----- CommandSpeed_STEP
                uiTextBox_CommandSpeed_STEP.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.STEPSpeed, 3);
                //----- Distance_P
                uiTextBox_DistanceP.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.STEPDistance_P, 3);
                //----- Distance_N
                uiTextBox_DistanceN.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.STEPDistance_N, 3);
                //----- HomingType
                InitHomingTypeComboItems();
                // SelectedValue is matched against each item's Value through the SelectedValuePath
                // set in InitHomingTypeComboItems; a stored value with no matching item leaves
                // nothing selected.
                this.uiComboBox_HomingType.SelectedValue = csUnitDef.ManualOperationParam.HomingType;
                //----- HomingDirection
                InitHomingDirectComboItems();
                // Same SelectedValue matching for the two direction items.
                this.uiComboBox_HomingDirect.SelectedValue = csUnitDef.ManualOperationParam.HomingDirection;
                //----- HomingSpeed
                uiTextBox_HomingSpeed.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.HomingSpeed, 3);
                //----- Approach
                uiTextBox_ApproachSpeed.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.ApproachSpeed, 3);
                //----- CreepSpeed
                uiTextBox_CreepSpeed.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.CreepSpeed, 3);
                //----- HomingDistance
                uiTextBox_HomingDistance.Text = CCommon.DecimalToString(csUnitDef.ManualOperationParam.HomingDistance, 3);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns true only when every step passes: project data exists, CheckValue finds no
        /// error, the name isn't used by another servo unit, and the acceleration plus deceleration
        /// time stays within CCommonDef.Chart_Time_Max both as typed and as recomputed from the
        /// rate boxes. Each failure shows its own message and returns false; the red boxes from
        /// CheckValue stay in place. Missing project data throws NG instead.
        /// </summary>
        public bool IsCanOKClose()
        {
            bool bClose = false;
            MAWErrorCode enRetCode = MAWErrorCode.OK;
            try
            {
                //------
                // Project Null Check
                //------
                if (null == CData.GetInstance().ProjectData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //------
                // InvalidValue Check
                //------
                if (CheckValue())
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    goto Outside;
                }

                //------
                // Used Check
                //------
                if (CData.GetInstance().ProjectData.ChartDef.IsUsedUnitName(uiTextBox_UnitName.Text, UnitTypes.ServoUnit,this.UnitNo))
                {
                    // The message is formatted with the name as typed.
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_UNITNAME_OVERLAP"), uiTextBox_UnitName.Text), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    goto Outside;
                }
                // Parsing without TryParse relies on CheckValue having passed: its acceleration
                // check rewrote both the time and the rate box of each pair, whichever mode is
                // selected. Example: AccTime 0.50 and DecTime 0.70 give 1.20, which must not
                // exceed Chart_Time_Max.
                decimal nAccTime = decimal.Parse(uiTextBox_AccTime.Text);
                decimal nDecTime = decimal.Parse(uiTextBox_DecTime.Text);
                if ((CCommonDef.Chart_Time_Max < (nAccTime + nDecTime)))
                {
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_SERVOUNITDEF_OVERMAXTIME"), CCommonDef.Chart_Time_Max), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    goto Outside;
                }
                decimal nOrderSpeed = decimal.Parse(uiTextBox_OrderSpeed.Text);
                decimal nAcc = decimal.Parse(uiTextBox_Acceleration.Text);
                decimal nDec = decimal.Parse(uiTextBox_Deceleration.Text);
                // This second test always uses the rate boxes with CommandUnit_per_secX2,
                // whichever unit is selected; the nAccTime and nDecTime that GetAccDecInfo leaves
                // are summed and compared with the same limit. A non-OK return code shows the same
                // over-time message.
                enRetCode = CCommon.GetAccDecInfo(nOrderSpeed, AccelerationUnits.CommandUnit_per_secX2,
                                                ref nAcc, ref nDec,
                                                ref nAccTime, ref nDecTime);
                if ((enRetCode != MAWErrorCode.OK) ||
                    (CCommonDef.Chart_Time_Max < (nAccTime + nDecTime)))
                {
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_SERVOUNITDEF_OVERMAXTIME"), CCommonDef.Chart_Time_Max), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    goto Outside;
                }
                // Reached only after all four checks above passed.
                bClose = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

        Outside:
            return bClose;
        }

        /// <summary>
        /// Copies every control back into io_PropertyData, which must be a CServoUnitDef, else
        /// PARAM_ERR. Text is read with decimal.Parse and int.Parse, so it expects the normalized
        /// text left by a passing IsCanOKClose. The Use Servo IO box must be checked or unchecked
        /// rather than null, and both homing combos need a selection, since IsChecked.Value and the
        /// enum casts of SelectedValue throw otherwise.
        /// </summary>
        public void GetPropertyData(ref object io_PropertyData)
        {
            try
            {
                CServoUnitDef csUnitDef = io_PropertyData as CServoUnitDef;
                if (null == csUnitDef)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // Stores -1 when no station is selected.
                csUnitDef.StationNo = GetStationNo();

                //--------------------
                // Get Unit Data
                //--------------------
                //----- UnitName
                csUnitDef.UnitName = uiTextBox_UnitName.Text;
                //----- Type
                csUnitDef.MotorType = GetMotorType();
                //----- CommandUnit
                csUnitDef.CommandUnit = GetCommandUnit();
                //----- Pitch
                csUnitDef.Pitch = decimal.Parse(uiTextBox_Pitch.Text);
                //----- P-Stroke
                csUnitDef.PStroke = decimal.Parse(uiTextBox_PStroke.Text);
                //----- N-Stroke
                csUnitDef.NStroke = decimal.Parse(uiTextBox_NStroke.Text);
                //----- ReducationNum
                csUnitDef.ReducationNum = int.Parse(uiTextBox_ReducationNum.Text);
                //----- ReducationDen
                csUnitDef.ReducationDen = int.Parse(uiTextBox_ReducationDen.Text);
                //----- UseServoIO
                csUnitDef.IsUseServoIO = uiCheckBox_UseServoIO.IsChecked.Value;
                //----- OTSetting
                csUnitDef.OTSetting = this.GetOTSetting();

                //--------------------
                // Get Speed,Acceleration/Deceleration Data
                //--------------------
                //----- OrderSpeed
                csUnitDef.OrderSpeed = decimal.Parse(uiTextBox_OrderSpeed.Text);
                //----- AVGFilterTime
                csUnitDef.AVGFilterTime = decimal.Parse(uiTextBox_AVGFilterTime.Text);

                //----- AccelerationUnit
                csUnitDef.AccelerationUnit = GetAccelerationUnit();
                //----- AccTime
                csUnitDef.AccTime = decimal.Parse(uiTextBox_AccTime.Text);
                //----- DecTime
                csUnitDef.DecTime = decimal.Parse(uiTextBox_DecTime.Text);
                //----- Acceleration
                csUnitDef.Acceleration = decimal.Parse(uiTextBox_Acceleration.Text);
                //----- Deceleration
                csUnitDef.Deceleration = decimal.Parse(uiTextBox_Deceleration.Text);
                //----- PSetWidth
                csUnitDef.PSetWidth = decimal.Parse(uiTextBox_PSetWidth.Text);

                //--------------------
                // Get ManualOperationParam
                //--------------------
                //----- CommandSpeed_JOG
                csUnitDef.ManualOperationParam.JOGSpeed = decimal.Parse(uiTextBox_CommandSpeed_JOG.Text);
                //----- CommandSpeed_STEP
                csUnitDef.ManualOperationParam.STEPSpeed = decimal.Parse(uiTextBox_CommandSpeed_STEP.Text);
                //----- Distance_P
                csUnitDef.ManualOperationParam.STEPDistance_P = decimal.Parse(uiTextBox_DistanceP.Text);
                //----- Distance_N
                csUnitDef.ManualOperationParam.STEPDistance_N = decimal.Parse(uiTextBox_DistanceN.Text);
                //----- HomingType
                csUnitDef.ManualOperationParam.HomingType = (HomingType)this.uiComboBox_HomingType.SelectedValue;
                //----- HomingDirection
                csUnitDef.ManualOperationParam.HomingDirection = (HomingDirection)this.uiComboBox_HomingDirect.SelectedValue;
                //----- HomingSpeed
                csUnitDef.ManualOperationParam.HomingSpeed = decimal.Parse(uiTextBox_HomingSpeed.Text);
                //----- ApproachSpeed
                csUnitDef.ManualOperationParam.ApproachSpeed = decimal.Parse(uiTextBox_ApproachSpeed.Text);
                //----- CreepSpeed
                csUnitDef.ManualOperationParam.CreepSpeed = decimal.Parse(uiTextBox_CreepSpeed.Text);
                //----- HomingDistance
                csUnitDef.ManualOperationParam.HomingDistance = decimal.Parse(uiTextBox_HomingDistance.Text);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Items are anonymous objects. DisplayMemberPath shows their Label and SelectedValuePath
        /// makes SelectedValue the HomingType in Value, which is how SetPropertyData and
        /// GetPropertyData write and read it. Three entries are added: DEC_C, OT_C and C.
        /// </summary>
        public void InitHomingTypeComboItems()
        {
            try
            {
                // Clearing the selection before Items.Clear, with EndInit in finally, follows the
                // same pattern as the other combo builders.
                uiComboBox_HomingType.SelectedIndex = -1;
                uiComboBox_HomingType.BeginInit();
                uiComboBox_HomingType.Items.Clear();

                uiComboBox_HomingType.DisplayMemberPath = "Label";
                uiComboBox_HomingType.SelectedValuePath = "Value";

                uiComboBox_HomingType.Items.Add(new { Label = YeResource.GetString("SVUNITDEFDLG_HM_DEC_C"), Value = HomingType.DEC_C });
                uiComboBox_HomingType.Items.Add(new { Label = YeResource.GetString("SVUNITDEFDLG_HM_OT_C"), Value = HomingType.OT_C });
                uiComboBox_HomingType.Items.Add(new { Label = YeResource.GetString("SVUNITDEFDLG_HM_RT_C"), Value = HomingType.C});
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_HomingType)
                {
                    uiComboBox_HomingType.EndInit();
                }
            }
        }

        /// <summary>
        /// Same pattern with two entries: Normal under the SVUNITDEFDLG_P label and Reverse under
        /// SVUNITDEFDLG_N.
        /// </summary>
        public void InitHomingDirectComboItems()
        {
            try
            {
                uiComboBox_HomingDirect.SelectedIndex = -1;
                uiComboBox_HomingDirect.BeginInit();
                uiComboBox_HomingDirect.Items.Clear();

                uiComboBox_HomingDirect.DisplayMemberPath = "Label";
                uiComboBox_HomingDirect.SelectedValuePath = "Value";

                uiComboBox_HomingDirect.Items.Add(new { Label = YeResource.GetString("SVUNITDEFDLG_P"), Value = HomingDirection.Normal});
                uiComboBox_HomingDirect.Items.Add(new { Label = YeResource.GetString("SVUNITDEFDLG_N"), Value = HomingDirection.Reverse});
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (null != uiComboBox_HomingDirect)
                {
                    uiComboBox_HomingDirect.EndInit();
                }
            }
        }

        /// <summary>
        /// Sets every limit once, before the class is first used. Fixed limits are written as
        /// decimal casts of literals; the speed, acceleration and time limits are copied from
        /// CCommonDef.
        /// </summary>
        static ServoUnitDefDlgContent()
        {
            ServoUnitDefDlgContent.Pitch_Min = (decimal)0.001;
            ServoUnitDefDlgContent.Pitch_Max = (decimal)2147483.647;

            ServoUnitDefDlgContent.PStroke_Min = 0;
            ServoUnitDefDlgContent.PStroke_Max = (decimal)2147483.647;
            ServoUnitDefDlgContent.NStroke_Min = (decimal)-2147483.647;
            ServoUnitDefDlgContent.NStroke_Max = 0;

            ServoUnitDefDlgContent.ReducationNum_Min = 1;
            ServoUnitDefDlgContent.ReducationNum_Max = 1073741824;
            ServoUnitDefDlgContent.ReducationDen_Min = 1;
            ServoUnitDefDlgContent.ReducationDen_Max = 1073741824;

            // The order speed and the JOG and STEP command speeds share the same CCommonDef
            // limits.
            ServoUnitDefDlgContent.OrderSpeed_Min = CCommonDef.Servo_CommandSpeed_Min;
            ServoUnitDefDlgContent.OrderSpeed_Max = CCommonDef.Servo_CommandSpeed_Max;

            ServoUnitDefDlgContent.AVGFilterTime_Min = (decimal)0;
            ServoUnitDefDlgContent.AVGFilterTime_Max = (decimal)510;

            ServoUnitDefDlgContent.Acc_Min = CCommonDef.Servo_Acc_Min;
            ServoUnitDefDlgContent.Acc_Max = CCommonDef.Servo_Acc_Max;
            ServoUnitDefDlgContent.Dec_Min = CCommonDef.Servo_Dec_Min;
            ServoUnitDefDlgContent.Dec_Max = CCommonDef.Servo_Dec_Max;
            ServoUnitDefDlgContent.AccTime_Min = CCommonDef.Servo_AccTime_Min;
            ServoUnitDefDlgContent.AccTime_Max = CCommonDef.Servo_AccTime_Max;
            ServoUnitDefDlgContent.DecTime_Min = CCommonDef.Servo_DecTime_Min;
            ServoUnitDefDlgContent.DecTime_Max = CCommonDef.Servo_DecTime_Max;

            ServoUnitDefDlgContent.PSetWidth_Min = (decimal)0;
            ServoUnitDefDlgContent.PSetWidth_Max = (decimal)2147483.647;

            ServoUnitDefDlgContent.CommandSpeed_Min = CCommonDef.Servo_CommandSpeed_Min;
            ServoUnitDefDlgContent.CommandSpeed_Max = CCommonDef.Servo_CommandSpeed_Max;
            ServoUnitDefDlgContent.Distance_Min = (decimal)0.001;
            ServoUnitDefDlgContent.Distance_Max = (decimal)2147483.647;

            ServoUnitDefDlgContent.HomingSpeed_Min = (decimal)0.001;
            ServoUnitDefDlgContent.HomingSpeed_Max = (decimal)2147483.647;
            ServoUnitDefDlgContent.ApproachSpeed_Min = (decimal)0.001;
            ServoUnitDefDlgContent.ApproachSpeed_Max = (decimal)2147483.647;
            ServoUnitDefDlgContent.CreepSpeed_Min = (decimal)0.001;
            ServoUnitDefDlgContent.CreepSpeed_Max = (decimal)2147483.647;
            // The lower bound sits 0.001 below NStroke_Min, so a homing distance may go one step
            // further negative than the N-stroke.
            ServoUnitDefDlgContent.HomingDistance_Min = (decimal)-2147483.648;
            ServoUnitDefDlgContent.HomingDistance_Max = (decimal)2147483.647;
        }
    }
}
