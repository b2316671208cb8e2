/*
 * Lets the user view and edit an input unit's name, its Hi and Lo status names and its direct IO
 * link settings. SetPropertyData fills the controls from a CInputUnitDef and remembers its unit
 * number. IsCanOKClose then validates the text boxes and checks the name for duplicates, and
 * GetPropertyData copies the control values back into the object. The link target combo box lists
 * output units, each item holding its unit number in Tag; the first item stands for "no link" with
 * -1. The link section is shown only with Professional status, and the check box handlers enable
 * or disable the link controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Resources;

namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// InputUnitDefDlgContent.xaml の相互作用ロジック
    /// </summary>
    public partial class InputUnitDefDlgContent : UserControl , IPropertySettingDlgContent
    {
        /// <summary>
        /// 一行線リンク操作で有効な出力ユニットの情報
        /// </summary>
        private struct LinkUnitInfo
        {
            /// <summary>
            /// A value of -1 marks the "undefined" entry that means no output unit is linked.
            /// </summary>
            public int UnitNo;
            public string UnitName;
        }

        /// <summary>
        /// ユニット番号
        /// </summary>
        private int UnitNo;
        /// <summary>
        /// 背景色の初期値 ユニット名
        /// </summary>
        private Brush BackgroundBrush_UnitName = null;
        /// <summary>
        /// 背景色の初期値 Hi状態名
        /// </summary>
        private Brush BackgroundBrush_HiStatusName = null;
        /// <summary>
        /// 背景色の初期値 Lo状態名
        /// </summary>
        private Brush BackgroundBrush_LoStatusName = null;

        #region プロパティ

        /// <summary>
        /// プロパティタイトル
        /// </summary>
        public string PropertyTitle
        {
            get { return YeResource.GetString("INPUTUNITDEF"); }
        }
        /// <summary>
        /// プロパティを設定するためのパネル
        /// </summary>
        public Panel PropertyPanel
        {
            get { return uiPropertyPanel; }
        }
        /// <summary>
        /// ヘルプビューアに表示するヘルプの種類
        /// </summary>
        public HelpViewerType HelpType
        {
            get { return HelpViewerType.InputUnitDefDlg; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputUnitDefDlgContent()
        {
            InitializeComponent();

            // Only the visibility depends on this status; the link values are still loaded and
            // written back whether the section is visible or not.
            if (CFunctionManager.GetInstance().GetStatus(StatusValue.Professional) == false)
            {
                uiDirectLinkParent.Visibility = Visibility.Collapsed;
            }
            else
            {
                uiDirectLinkParent.Visibility = Visibility.Visible;
            }
        }
        #endregion

        ///<summary>
        ///出力先のコンボボックスの要素を初期化します。
        ///</summary>
        ///<param name="in_nLinkUnitNo">自ユニット番号</param>
        public void InitLinkDstOutputSignalComboItems(int in_nLinkUnitNo)
        {
            // Index 0 of the finished list is always the "undefined" entry, and output units
            // follow in UnitDefList order.
            List<LinkUnitInfo> InfoList = new List<LinkUnitInfo>();
            TextBlock TextItem = null;
            try
            {
                // The selection is cleared before the items are removed. BeginInit batches the
                // rebuild, and the matching EndInit sits in finally so it runs even if filling
                // fails.
                this.uiComboBox_LinkDstOutputSignal.SelectedIndex = -1;
                this.uiComboBox_LinkDstOutputSignal.BeginInit();
                this.uiComboBox_LinkDstOutputSignal.Items.Clear();

                //一行線リンク情報を持たない場合
                LinkUnitInfo UnDefineInfo;
                UnDefineInfo.UnitNo = -1;
                UnDefineInfo.UnitName = YeResource.GetString("INPUTUNITDEFDLG_DIRECTIOLINK_UNDEFINE");
                InfoList.Add(UnDefineInfo);

                // Without project data, the combo box holds only the "undefined" entry.
                if (CData.GetInstance().ProjectData != null)
                {
                    CProjectData ProjectData = CData.GetInstance().ProjectData;
                    foreach (CUnitDefBase BaseUnit in ProjectData.ChartDef.UnitDefList)
                    {
                        if (BaseUnit.UnitType == UnitTypes.OutputUnit)
                        {
                            COutputUnitDef OutputUnit = BaseUnit as COutputUnitDef;
                            if (OutputUnit.IsUseDirectIOLink == true)
                            {
                                // An output unit is offered if it is the one this input already
                                // links to, or if GetDirectIOLinkSrcUnitNo returns -1 for it. For
                                // example, say output units 3 and 5 both allow linking and 5
                                // already has another source. An input linked to 3 sees
                                // "undefined" and 3, while an input linked to 5 sees "undefined",
                                // 3 and 5.
                                if (in_nLinkUnitNo == OutputUnit.UnitNo || ProjectData.ChartDef.GetDirectIOLinkSrcUnitNo(OutputUnit.UnitNo) == -1)
                                {
                                    LinkUnitInfo LinkInfo;
                                    LinkInfo.UnitNo = OutputUnit.UnitNo;
                                    LinkInfo.UnitName = OutputUnit.UnitName;
                                    InfoList.Add(LinkInfo);
                                }
                            }
                        }
                    }
                }

                foreach (LinkUnitInfo Info in InfoList)
                {
                    // Tag holds the unit number as a boxed int, which SetLinkDstOutputSignal and
                    // GetLinkDstOutputSignal cast back to int.
                    TextItem = new TextBlock();
                    TextItem.Text = Info.UnitName;
                    TextItem.Tag = Info.UnitNo;
                    this.uiComboBox_LinkDstOutputSignal.Items.Add(TextItem);
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
            finally
            {
                if (this.uiComboBox_LinkDstOutputSignal != null)
                {
                    this.uiComboBox_LinkDstOutputSignal.EndInit();
                }
            }
        }

        ///<summary>
        ///出力先のコンボボックスに表示するアイテムを設定する
        ///</summary>
        public void SetLinkDstOutputSignal(int in_nUnitNo)
        {
            try
            {
                // This clears the selection first. If no item's Tag matches in_nUnitNo, nothing
                // stays selected. Passing -1 selects the "undefined" entry.
                this.uiComboBox_LinkDstOutputSignal.SelectedIndex = -1;
                foreach (FrameworkElement element in this.uiComboBox_LinkDstOutputSignal.Items)
                {
                    if (element.Tag != null)
                    {
                        int nElementUnitNo = (int)element.Tag;
                        if (in_nUnitNo == nElementUnitNo)
                        {
                            // break keeps the first match; unit numbers in the list come from
                            // distinct units plus -1.
                            this.uiComboBox_LinkDstOutputSignal.SelectedIndex = this.uiComboBox_LinkDstOutputSignal.Items.IndexOf(element);
                            break;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }

        ///<summary>
        ///出力先のコンボボックスに表示されているアイテムを返します。
        ///</summary>
        ///<return>ユニット番号</return>
        public int GetLinkDstOutputSignal()
        {
            // The method returns -1 both when nothing is selected and when the "undefined" entry
            // is selected, so callers cannot tell these apart.
            int nUnitNo = -1;
            FrameworkElement element = null;
            try
            {
                element = uiComboBox_LinkDstOutputSignal.SelectedItem as FrameworkElement;
                if (element != null)
                {
                    nUnitNo = (int)element.Tag;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return nUnitNo;
        }

        ///<summary>
        ///一行線リンク時に何番目の出力を使用するかのタイプを指定する
        ///</summary>
        ///<param name="in_LinkType">リンクタイプ</param>
        public void SetLinkType(DirectIOLinkType in_LinkType)
        {
            try
            {
                // Values other than AType and BType, such as Unknown, leave both radio buttons as
                // they were.
                switch (in_LinkType)
                {
                    case DirectIOLinkType.AType:
                        this.uiRadioButton_LinkType_AType.IsChecked = true;
                        break;
                    case DirectIOLinkType.BType:
                        this.uiRadioButton_LinkType_BType.IsChecked = true;
                        break;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }
        ///<summary>
        ///一行線リンク時に何番目の出力を使用するかのタイプを取得する
        ///</summary>
        public DirectIOLinkType GetLinkType()
        {
            // Unknown is returned when neither radio button is checked.
            DirectIOLinkType LinkType = DirectIOLinkType.Unknown;
            try
            {
                if (uiRadioButton_LinkType_AType.IsChecked == true)
                {
                    LinkType = DirectIOLinkType.AType;
                }
                else if (this.uiRadioButton_LinkType_BType.IsChecked == true)
                {
                    LinkType = DirectIOLinkType.BType;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
            return LinkType;
        }

        ///<summary>
        ///一行線リンクを使用するかのチェックボックスを変更した時のイベント
        ///</summary>
        ///<Param name="sender">イベントの送信元</Param>
        ///<Param name="e">イベントの引数</Param>
        private void uiCheckBox_UseDirectIOLink_Checked(object sender, RoutedEventArgs e)
        {
            bool bAType_IsChecked = false;
            bool bBType_IsChecked = false;

            try
            {
                // Re-enabling does not change the selected link target; only the link type is
                // adjusted below.
                this.uiComboBox_LinkDstOutputSignal.IsEnabled = true;
                this.uiRadioButton_LinkType_AType.IsEnabled = true;
                this.uiRadioButton_LinkType_BType.IsEnabled = true;

                bAType_IsChecked = this.uiRadioButton_LinkType_AType.IsChecked.Value;
                bBType_IsChecked = this.uiRadioButton_LinkType_BType.IsChecked.Value;

                // If both buttons hold the same value, both checked or both unchecked, AType
                // becomes the default. For example, a first check on a fresh unit with neither
                // button set ends with AType checked.
                if (bAType_IsChecked == bBType_IsChecked)
                {
                    bAType_IsChecked = true;
                }
                
                //RadioButtonは値がnullだと反応しないのでここに記述
                this.uiRadioButton_LinkType_AType.IsChecked = false;
                this.uiRadioButton_LinkType_BType.IsChecked = false;
                // After this step exactly one button is checked: A if A alone was checked or the
                // state was ambiguous, otherwise B.
                this.uiRadioButton_LinkType_AType.IsChecked = bAType_IsChecked;
                this.uiRadioButton_LinkType_BType.IsChecked = !bAType_IsChecked;

            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }
        ///<summary>
        ///一行線リンクを使用するかのチェックボックスから外れた時のイベント
        ///</summary>
        ///<Param name="sender">イベントの送信元</Param>
        ///<Param name="e">イベントの引数</Param>
        private void uiCheckBox_UseDirectIOLink_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection and type are kept, so checking the box again restores them.
                // GetPropertyData ignores them while the box is unchecked.
                this.uiComboBox_LinkDstOutputSignal.IsEnabled = false;
                this.uiRadioButton_LinkType_AType.IsEnabled = false;
                this.uiRadioButton_LinkType_BType.IsEnabled = false;
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }

        /// <summary>
        /// 設定値をチェックします。
        /// 不正な値の場合は入力欄の背景を赤にします。
        /// </summary>
        /// <returns>true:エラーあり / false:エラーなし</returns>
        public bool CheckValue()
        {
            // Each check is called on its own rather than combined with short-circuit logic, so
            // every empty field is painted red in a single pass even after an earlier one fails.
            int nErrCount = 0;

            try
            {
                //ユニット名のチェック
                if (CheckValue_UnitName())
                {
                    nErrCount++;
                }
                //Hi状態名のチェック
                if (CheckValue_HiStatusName())
                {
                    nErrCount++;
                }
                //Lo状態名のチェック
                if (CheckValue_LoStatusName())
                {
                    nErrCount++;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return (0 < nErrCount);
        }

        /// <summary>
        /// ユニット名設定値をチェックします。
        /// 不正な値の場合は入力欄の背景を赤にします。
        /// </summary>
        /// <returns>true:エラーあり / false:エラーなし</returns>
        private bool CheckValue_UnitName()
        {
            bool bErr = false;

            try
            {
                //NULLチェック
                if (BackgroundBrush_UnitName == null)
                {
                    BackgroundBrush_UnitName = this.uiTextBox_UnitName.Background;
                }

                // Only an empty string is rejected; text made of spaces passes.
                if (this.uiTextBox_UnitName.Text.Length <= 0)
                {
                    this.uiTextBox_UnitName.Background = new SolidColorBrush(Colors.Red);
                    bErr = true;
                }
                else
                {
                    this.uiTextBox_UnitName.Background = BackgroundBrush_UnitName;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return bErr;
        }

        /// <summary>
        /// Hi状態名設定値をチェックします。
        /// 不正な値の場合は入力欄の背景を赤にします。
        /// </summary>
        /// <returns>true:エラーあり / false:エラーなし</returns>
        private bool CheckValue_HiStatusName()
        {
            bool bErr = false;

            try
            {
                //NULLチェック
                if (BackgroundBrush_HiStatusName == null)
                {
                    // The same caching as for the unit name: the Hi box's own background is
                    // captured once so it can be restored.
                    BackgroundBrush_HiStatusName = this.uiTextBox_HiStatusName.Background;
                }

                // As with the unit name, only empty text counts as an error.
                if (this.uiTextBox_HiStatusName.Text.Length <= 0)
                {
                    this.uiTextBox_HiStatusName.Background = new SolidColorBrush(Colors.Red);
                    bErr = true;
                }
                else
                {
                    this.uiTextBox_HiStatusName.Background = BackgroundBrush_HiStatusName;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return bErr;
        }

        /// <summary>
        /// Lo状態名設定値をチェックします。
        /// 不正な値の場合は入力欄の背景を赤にします。
        /// </summary>
        /// <returns>true:エラーあり / false:エラーなし</returns>
        private bool CheckValue_LoStatusName()
        {
            bool bErr = false;

            try
            {
                //NULLチェック
                if (BackgroundBrush_LoStatusName == null)
                {
                    // The Lo box's original background is captured on the first check so later
                    // valid input can restore it.
                    BackgroundBrush_LoStatusName = this.uiTextBox_LoStatusName.Background;
                }

                if (this.uiTextBox_LoStatusName.Text.Length <= 0)
                {
                    this.uiTextBox_LoStatusName.Background = new SolidColorBrush(Colors.Red);
                    bErr = true;
                }
                else
                {
                    this.uiTextBox_LoStatusName.Background = BackgroundBrush_LoStatusName;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return bErr;
        }

        /// <summary>
        /// 設定値を画面に表示します。
        /// </summary>
        /// <param name="in_PropertyData">設定値</param>
        public void SetPropertyData(object in_PropertyData)
        {
            try
            {
                // Anything other than a CInputUnitDef, including null, makes ThrowMAException
                // raise PARAM_ERR.
                CInputUnitDef InputUnit = in_PropertyData as CInputUnitDef;

                if (InputUnit == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                this.uiTextBox_UnitName.Text = InputUnit.UnitName;
                // UnitNo is kept for the duplicate-name check in IsCanOKClose, so this method must
                // run before that one.
                this.UnitNo = InputUnit.UnitNo;
                this.uiTextBox_HiStatusName.Text = InputUnit.HiStatusName;
                this.uiTextBox_LoStatusName.Text = InputUnit.LoStatusName;
                this.uiCheckBox_UseDirectIOLink.IsChecked = InputUnit.IsUseDirectIOLink;
                // The unit's own link target is passed so it stays listed even though it already
                // has a source. The list must be built before SetLinkDstOutputSignal searches it.
                InitLinkDstOutputSignalComboItems(InputUnit.DirectIOLinkUnitNo);
                SetLinkDstOutputSignal(InputUnit.DirectIOLinkUnitNo);
                SetLinkType(InputUnit.DirectIOLinkType);
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }

        /// <summary>
        /// OKボタンクリック時にDlgが閉じられるかどうかのフラグを取得する。
        /// </summary>
        /// <returns>true:closeできる / false:closeできない</returns>
        public bool IsCanOKClose()
        {
            bool bIsClose = false;

            try
            {
                // Without project data this raises NG instead of returning false.
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Empty fields are reported first, and the duplicate-name check runs only when all
                // three fields are filled. Each failure shows a message and leaves bIsClose false.
                if (CheckValue())
                {
                    //エラーメッセージ表示
                    MessageBox.Show
                    (
                        YeResource.GetString("MESSAGE_INVALID_VALUE"),
                        App.GetTitle(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation
                    );
                }
                else if (CData.GetInstance().ProjectData.ChartDef.IsUsedUnitName
                    (
                        this.uiTextBox_UnitName.Text, 
                        UnitTypes.InputUnit, 
                        UnitNo
                    ) == true)
                {
                    //エラーメッセージ表示
                    MessageBox.Show
                    (
                        string.Format(YeResource.GetString("MESSAGE_UNITNAME_OVERLAP"), this.uiTextBox_UnitName.Text),
                        App.GetTitle(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation
                    );
                }
                else
                {
                    bIsClose = true;
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }

            return bIsClose;
        }

        /// <summary>
        /// 設定値を取得します。
        /// </summary>
        /// <param name="io_PropertyData">設定値</param>
        public void GetPropertyData(ref Object io_PropertyData)
        {
            try
            {
                // UnitNo is not written back; only the editable fields are.
                CInputUnitDef InputUnit = io_PropertyData as CInputUnitDef;

                if (InputUnit == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                InputUnit.UnitName = this.uiTextBox_UnitName.Text;
                InputUnit.HiStatusName = this.uiTextBox_HiStatusName.Text;
                InputUnit.LoStatusName = this.uiTextBox_LoStatusName.Text;
                InputUnit.IsUseDirectIOLink = this.uiCheckBox_UseDirectIOLink.IsChecked.Value;
                // With the link off, the stored target and type are reset to -1 and AType,
                // whatever the link controls still show.
                if (InputUnit.IsUseDirectIOLink == false)
                {
                    InputUnit.DirectIOLinkUnitNo = -1;
                    InputUnit.DirectIOLinkType = DirectIOLinkType.AType;
                }
                else
                {
                    // With the link on, -1 may still be stored if "undefined" or nothing is
                    // selected, and Unknown if neither radio button is checked.
                    InputUnit.DirectIOLinkUnitNo = GetLinkDstOutputSignal();
                    InputUnit.DirectIOLinkType = GetLinkType();
                }
            }
            catch (Exception Ex)
            {
                CMAException.ThrowException(Ex);
            }
        }
    }
}
