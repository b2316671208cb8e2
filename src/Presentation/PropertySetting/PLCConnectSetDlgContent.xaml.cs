/*
 * Backs a property page for one PLC connection. Four combo boxes (passive mode, protocol,
 * connection type, data code) hold TextBlock items whose Tag carries the enum value. An IP address
 * control and three text boxes hold destination address and port, node address and own port.
 * SetPropertyData copies a CCommunicationSetting entry into the controls, GetPropertyData copies
 * the controls back, and IsCanOKClose first runs CheckValue, which paints each invalid enabled
 * field red. Selection handlers switch dependent fields on or off, and the IsEnabledChanged
 * handlers then reset those fields to a minimum or blank, so values must be applied in dependency
 * order.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// PLC_CONNECT
    /// </summary>
    public partial class PLCConnectSetDlgContent : UserControl, IPropertySettingDlgContent
    {
        #region メンバ

        /// <summary>
        /// 相手局ＩＰアドレス項目背景色
        /// </summary>
        private Brush BackgroundBrush_Dst_IPAddress = null;

        /// <summary>
        /// 相手局ポート番号項目背景色
        /// </summary>
        private Brush BackgroundBrush_Dst_PortNo = null;

        /// <summary>
        /// 局番項目背景色
        /// </summary>
        private Brush BackgroundBrush_NodeAddress = null;

        /// <summary>
        /// 自局ポート番号項目背景色
        /// </summary>
        private Brush BackgroundBrush_Own_PortNo = null;

        /// <summary>
        /// 相手局IPアドレス最小値
        /// </summary>
        private static readonly string IPAddress_Min = "0.0.0.1";

        /// <summary>
        /// ポート番号最小値
        /// </summary>
        private static readonly int PortNo_Min = 0x100;

        /// <summary>
        /// ポート番号最大値
        /// </summary>
        private static readonly int PortNo_Max = 0xFFFF;

        /// <summary>
        /// ポート番号不正値
        /// </summary>
        private static readonly int PortNo_Invalid = 0;

        /// <summary>
        /// 自局ポート番号不正値１
        /// </summary>
        private static readonly int OwnPortNo_Invalid1 = 9997;

        /// <summary>
        /// 自局ポート番号不正値２
        /// </summary>
        private static readonly int OwnPortNo_Invalid2 = 9999;

        /// <summary>
        /// 自局ポート番号不正値３
        /// </summary>
        private static readonly int OwnPortNo_Invalid3 = 0x2710;

        /// <summary>
        /// 局番最小値
        /// </summary>
        private static readonly int NodeAddress_Min = 1;

        /// <summary>
        /// 局番最大値
        /// </summary>
        private static readonly int NodeAddress_Max = 254;

        /// <summary>
        /// 局番不正値
        /// </summary>
        private static readonly int NodeAddress_Invalid = 0;

        #endregion

        #region インプリメンテーション
        /// <summary>
        /// タイトル文字列を取得する
        /// </summary>
        public string PropertyTitle
        {
            // The title is looked up through YeResource on each access rather than cached.
            get { return YeResource.GetString("PLCCOMMUNICATIONSETTING"); }
        }

        /// <summary>
        /// プロパティパネルを取得する
        /// </summary>
        public Panel PropertyPanel
        {
            // Returns the uiPropertyPanel element declared in the XAML part of this class; no new
            // panel is built.
            get { return this.uiPropertyPanel; }
        }

        /// <summary>
        /// ヘルプ情報種別
        /// </summary>
        public HelpViewerType HelpType
        {
            // A fixed help topic for this page, whatever the current settings are.
            get { return HelpViewerType.PLCConnectSettingDlg; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PLCConnectSetDlgContent()
        {
            // InitializeComponent must run first because each Init call below works on combo boxes
            // it creates. Three lists are filled once here. The data code list is rebuilt later by
            // the protocol selection handler; this first fill uses the default argument NON, so
            // ASCII is included.
            this.InitializeComponent();

            //MC受動オープン指定
            InitPassiveMode();

            //プロトコル
            InitProtocolType();

            //コネクション種別
            InitConnectionType();

            //データコード
            InitCodeType();

        }

        /// <summary>
        /// MC受動オープン指定を初期化する
        /// </summary>
        private void InitPassiveMode()
        {
            // Fills the passive-mode list with two entries, full passive and not passive.
            // SetPassiveMode and GetPassiveMode find and read them only through their Tag. EndInit
            // sits in finally so the BeginInit/EndInit pair stays balanced even when building an
            // item fails, and any exception is passed to CMAException.ThrowException.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_PassiveMode.BeginInit();

                //項目削除
                this.uiComboBox_PassiveMode.Items.Clear();

                // One variable is reused, but each assignment creates a fresh TextBlock, so every
                // Add keeps its own item.
                TextBlock oTextBlock;

                //フル受動オープン
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("PLC_OPENMODE_FULL");
                oTextBlock.Tag = PassiveModes.FullPassive;
                this.uiComboBox_PassiveMode.Items.Add(oTextBlock);

                //非受動オープン
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("PLC_OPENMODE_UN");
                oTextBlock.Tag = PassiveModes.UnPassive;
                this.uiComboBox_PassiveMode.Items.Add(oTextBlock);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_PassiveMode.EndInit();
            }
        }

        /// <summary>
        /// MC受動オープン指定を設定する
        /// </summary>
        /// <param name="in_PassiveMode"></param>
        public void SetPassiveMode(PassiveModes in_PassiveMode)
        {
            // Clearing to index -1 first means a value that matches no item leaves nothing
            // selected, and GetPassiveMode later reports that as NG. The loop compares each item's
            // Tag with the requested value; tags are unique, so at most one item is selected. A
            // new selection is what uiComboBox_PassiveMode_SelectionChanged reacts to, enabling or
            // disabling the destination fields.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_PassiveMode.BeginInit();

                //選択無しに初期化する
                this.uiComboBox_PassiveMode.SelectedIndex = -1;


                //一致する項目を選択する
                FrameworkElement oItemElm;
                foreach (object item in this.uiComboBox_PassiveMode.Items)
                {
                    oItemElm = item as FrameworkElement;
                    // The Tag cast assumes every FrameworkElement in this list carries a
                    // PassiveModes value, which holds for the items InitPassiveMode adds.
                    if (oItemElm != null &&
                        (PassiveModes)oItemElm.Tag == in_PassiveMode)
                    {
                        this.uiComboBox_PassiveMode.SelectedItem = oItemElm;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_PassiveMode.EndInit();
            }
        }

        /// <summary>
        /// MC受動オープン指定を取得する
        /// </summary>
        /// <returns></returns>
        public PassiveModes GetPassiveMode()
        {
            // FullPassive is only the starting value of the result. A missing selection, or a
            // selected item without a Tag, is reported through CMAException.ThrowMAException with
            // MAWErrorCode.NG rather than mapped quietly to a mode.
            PassiveModes oResult = PassiveModes.FullPassive;
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_PassiveMode.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //選択項目が未選択のままである
                if (oItemElm.Tag == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }


                //戻り値設定
                oResult = (PassiveModes)oItemElm.Tag;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return oResult;
        }

        /// <summary>
        /// 本装置受動オープン指定の選択が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiComboBox_PassiveMode_SelectionChanged(object in_sender, SelectionChangedEventArgs in_e)
        {
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_PassiveMode.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //正常終了
                    return;
                }

                // The cast relies on the selected item's Tag being a PassiveModes value, as
                // InitPassiveMode guarantees.
                switch ((PassiveModes)oItemElm.Tag)
                {
                    case PassiveModes.FullPassive:
                        //相手局IPアドレスを編集可能とする
                        this.uiIPAddr_Dst_IPAddress.IsEnabled = true;

                        //相手局ポート番号を編集可能とする
                        this.uiTextBox_Dst_PortNo.IsEnabled = true;
                        break;

                    case PassiveModes.UnPassive:
                        //相手局IPアドレスを編集不可能とする
                        this.uiIPAddr_Dst_IPAddress.IsEnabled = false;

                        //相手局ポート番号を編集不可能とする
                        this.uiTextBox_Dst_PortNo.IsEnabled = false;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 相手局ＩＰアドレスの活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiIPAddr_Dst_IPAddress_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                //活性状態に従って表示を設定
                if (this.uiIPAddr_Dst_IPAddress.IsEnabled == true)
                {
                    //最小値で初期化する
                    this.uiIPAddr_Dst_IPAddress.Text = IPAddress_Min;
                }
                else if (this.uiIPAddr_Dst_IPAddress.IsEnabled == false)
                {
                    //空白で初期化する
                    this.uiIPAddr_Dst_IPAddress.Text = "";
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 相手局ポート番号を設定する
        /// </summary>
        /// <param name="in_nPortNo"></param>
        public void SetDstPortNo(int in_nPortNo)
        {
            // Only 256 (0x100) to 65535 (0xFFFF) is displayed; anything else leaves the box blank
            // instead of clamping. Example: 80 gives '', and 502 gives '502'.
            try
            {
                if (in_nPortNo < PortNo_Min ||
                    in_nPortNo > PortNo_Max ||
                    in_nPortNo == PortNo_Invalid)
                {
                    // The out-of-range value is dropped. If the field is enabled,
                    // CheckValue_Dst_PortNo will later mark the blank box red.
                    this.uiTextBox_Dst_PortNo.Text = "";
                }
                else
                {
                    this.uiTextBox_Dst_PortNo.Text = in_nPortNo.ToString();
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 相手局ポート番号を取得する
        /// </summary>
        /// <returns></returns>
        public int GetDstPortNo()
        {
            // int.TryParse accepts surrounding spaces and a leading sign. Empty, non-numeric or
            // out-of-range text becomes PortNo_Invalid, 0. Example: ' 1025' returns 1025, while
            // '255' and 'abc' both return 0. The enabled state is not consulted, so a disabled,
            // blanked field also returns 0.
            int nResult = -1;
            try
            {
                //数値以外や、空白、範囲外の場合は不正値に置き換える
                if (!int.TryParse(this.uiTextBox_Dst_PortNo.Text, out nResult) ||
                    nResult < PortNo_Min ||
                    nResult > PortNo_Max)
                {
                    nResult = PortNo_Invalid;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return nResult;
        }

        /// <summary>
        /// 相手局ポート番号の活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiTextBox_Dst_PortNo_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            // Enabling puts '256', the lowest accepted port, into the box, and disabling blanks
            // it. A number typed before the enable change does not survive it.
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                //活性状態に従って表示を設定
                if (this.uiTextBox_Dst_PortNo.IsEnabled == true)
                {
                    //最小値で初期化する
                    this.uiTextBox_Dst_PortNo.Text = PortNo_Min.ToString();
                }
                else if (this.uiTextBox_Dst_PortNo.IsEnabled == false)
                {
                    //空白で初期化する
                    this.uiTextBox_Dst_PortNo.Text = "";
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// プロトコルを初期化する
        /// </summary>
        private void InitProtocolType()
        {
            // Offers three choices in this order, tagged MemoEx, ModTCP and NON. SetProtocolType
            // can select only one of these three tags; any other value leaves the box with no
            // selection.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_ProtocolType.BeginInit();

                //項目削除
                this.uiComboBox_ProtocolType.Items.Clear();

                TextBlock oTextBlock;

                //MCオーバーラン防止
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("PLC_PROTOCOL_EXM");
                oTextBlock.Tag = ProtocolTypes.MemoEx;
                this.uiComboBox_ProtocolType.Items.Add(oTextBlock);

                //Modbus/TCP
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("PLC_PROTOCOL_MOD");
                oTextBlock.Tag = ProtocolTypes.ModTCP;
                this.uiComboBox_ProtocolType.Items.Add(oTextBlock);

                //未設定
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("UNDEFINED");
                oTextBlock.Tag = ProtocolTypes.NON;
                this.uiComboBox_ProtocolType.Items.Add(oTextBlock);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_ProtocolType.EndInit();
            }
        }

        /// <summary>
        /// プロトコルを設定する
        /// </summary>
        /// <param name="in_ProtocolType"></param>
        public void SetProtocolType(ProtocolTypes in_ProtocolType)
        {
            // Same clear-then-match pattern as SetPassiveMode. A protocol selection drives
            // uiComboBox_ProtocolType_SelectionChanged, which resets connection type and data
            // code. Callers must therefore set those two after the protocol, as SetPropertyData
            // does.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_ProtocolType.BeginInit();

                //選択無しに初期化する
                this.uiComboBox_ProtocolType.SelectedIndex = -1;


                //一致する項目を選択する
                FrameworkElement oItemElm;
                foreach (object item in this.uiComboBox_ProtocolType.Items)
                {
                    oItemElm = item as FrameworkElement;
                    if (oItemElm != null &&
                        (ProtocolTypes)oItemElm.Tag == in_ProtocolType)
                    {
                        this.uiComboBox_ProtocolType.SelectedItem = oItemElm;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_ProtocolType.EndInit();
            }
        }

        /// <summary>
        /// プロトコルを取得する
        /// </summary>
        /// <returns></returns>
        public ProtocolTypes GetProtocolType()
        {
            // NON is only the starting value. An empty selection or a missing Tag is reported with
            // MAWErrorCode.NG.
            ProtocolTypes oResult = ProtocolTypes.NON;
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_ProtocolType.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //選択項目が未選択のままである
                if (oItemElm.Tag == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }


                //戻り値設定
                oResult = (ProtocolTypes)oItemElm.Tag;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return oResult;
        }

        /// <summary>
        /// 通信プロトコルの選択が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiComboBox_ProtocolType_SelectionChanged(object in_sender, SelectionChangedEventArgs in_e)
        {
            // A null selection ends the handler with nothing reset. Otherwise the order is fixed:
            // reset connection type to NON, rebuild the data code list for the chosen protocol,
            // reset code to NON, set enable states, then apply the TCP and BIN defaults. The
            // defaults come last so they are not undone by the connection and code
            // IsEnabledChanged handlers, which both drop their selection to NON when the enable
            // state flips.
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_ProtocolType.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //正常終了
                    return;
                }

                //コネクション種別を未設定にセットバックする
                SetConnectionType(ConnectionTypes.NON);

                //データコードを設定する
                InitCodeType((ProtocolTypes)oItemElm.Tag);

                //データコードを未設定にセットバックする
                SetCodeType(Codes.NON);



                // Every listed protocol except NON enables connection type and data code. Only
                // OmrFINS also enables the node address, whose enable handler then fills in '1'.
                switch ((ProtocolTypes)oItemElm.Tag)
                {
                    case ProtocolTypes.MemoEx:
                        //コネクション種別を編集可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = true;

                        //データコードを編集可能とする
                        this.uiComboBox_CodeType.IsEnabled = true;

                        //局番を編集不可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = false;
                        break;

                    case ProtocolTypes.MelA1E:
                        //コネクション種別を編集可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = true;

                        //データコードを編集可能とする
                        this.uiComboBox_CodeType.IsEnabled = true;

                        //局番を編集不可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = false;
                        break;

                    case ProtocolTypes.ModTCP:
                        //コネクション種別を編集可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = true;

                        //データコードを編集可能とする
                        this.uiComboBox_CodeType.IsEnabled = true;

                        //局番を編集不可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = false;
                        break;

                    case ProtocolTypes.MelQnA3E:
                        //コネクション種別を編集可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = true;

                        //データコードを編集可能とする
                        this.uiComboBox_CodeType.IsEnabled = true;

                        //局番を編集不可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = false;
                        break;

                    case ProtocolTypes.OmrFINS:
                        //コネクション種別を編集可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = true;

                        //データコードを編集可能とする
                        this.uiComboBox_CodeType.IsEnabled = true;

                        //局番を編集可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = true;
                        break;

                    // NON disables all three dependent fields. The defaults below are skipped, so
                    // connection type and code stay at NON.
                    case ProtocolTypes.NON:
                        //コネクション種別を編集不可能とする
                        this.uiComboBox_ConnectionType.IsEnabled = false;

                        //データコードを編集不可能とする
                        this.uiComboBox_CodeType.IsEnabled = false;

                        //局番を編集不可能とする
                        this.uiTextBox_NodeAddress.IsEnabled = false;
                        break;

                    // A protocol with no case keeps the current enable states, but the TCP and BIN
                    // defaults below are still applied because it is not NON.
                    default:
                        break;
                }

                //未定義のままでない場合はデフォルトを設定する
                if ((ProtocolTypes)oItemElm.Tag != ProtocolTypes.NON)
                {
                    //コネクション種別にTCPを設定する
                    SetConnectionType(ConnectionTypes.TCP);

                    //データコードを設定する
                    SetCodeType(Codes.BIN);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// コネクション種別を初期化する
        /// </summary>
        private void InitConnectionType()
        {
            // Adds TCP, UDP and undefined, tagged TCP, UDP and NON. DisplayMemberPath names the
            // TextBlock property that holds each label.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_ConnectionType.BeginInit();

                //項目削除
                this.uiComboBox_ConnectionType.Items.Clear();
                this.uiComboBox_ConnectionType.DisplayMemberPath = "Text";

                TextBlock oTextBlock;

                //TCP通信
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("TCP");
                oTextBlock.Tag = ConnectionTypes.TCP;
                this.uiComboBox_ConnectionType.Items.Add(oTextBlock);

                //UDP通信
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("UDP");
                oTextBlock.Tag = ConnectionTypes.UDP;
                this.uiComboBox_ConnectionType.Items.Add(oTextBlock);

                //未設定
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("UNDEFINED");
                oTextBlock.Tag = ConnectionTypes.NON;
                this.uiComboBox_ConnectionType.Items.Add(oTextBlock);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_ConnectionType.EndInit();
            }
        }

        /// <summary>
        /// コネクション種別を設定する
        /// </summary>
        /// <param name="in_ConnectionType"></param>
        public void SetConnectionType(ConnectionTypes in_ConnectionType)
        {
            // Used by SetPropertyData, the protocol handler and the connection IsEnabledChanged
            // handler. The resulting selection drives uiComboBox_ConnectionType_SelectionChanged,
            // which enables or disables the own port field.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_ConnectionType.BeginInit();

                //選択無しに初期化する
                this.uiComboBox_ConnectionType.SelectedIndex = -1;

                //一致する項目を選択する
                FrameworkElement oItemElm;
                foreach (object item in this.uiComboBox_ConnectionType.Items)
                {
                    oItemElm = item as FrameworkElement;
                    if (oItemElm != null &&
                        (ConnectionTypes)oItemElm.Tag == in_ConnectionType)
                    {
                        this.uiComboBox_ConnectionType.SelectedItem = oItemElm;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_ConnectionType.EndInit();
            }
        }

        /// <summary>
        /// コネクション種別を取得する
        /// </summary>
        /// <returns></returns>
        public ConnectionTypes GetConnectionType()
        {
            // SetOwnPortNo, GetOwnPortNo and CheckOwnPortNo all read the connection through this
            // method. An empty connection selection is therefore reported here with NG while they
            // run.
            ConnectionTypes oResult = ConnectionTypes.NON;
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_ConnectionType.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //選択項目が未選択のままである
                if (oItemElm.Tag == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //戻り値設定
                oResult = (ConnectionTypes)oItemElm.Tag;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return oResult;
        }

        /// <summary>
        /// コネクション種別の活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiComboBox_ConnectionType_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            // Any real change of enabled state, in either direction, drops the selection back to
            // NON. The connection selection handler then disables the own port field, which is why
            // the protocol handler sets TCP only after its enable change.
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                //コネクション種別を未設定にセットバックする
                SetConnectionType(ConnectionTypes.NON);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// コネクション種別の選択が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiComboBox_ConnectionType_SelectionChanged(object in_sender, SelectionChangedEventArgs in_e)
        {
            // TCP and UDP enable the own port field and NON disables it; the own port
            // IsEnabledChanged handler then writes '256' or a blank. Switching straight between
            // TCP and UDP keeps the field enabled, so its text stays even though UDP rejects ports
            // that TCP accepts. CheckValue_Own_PortNo catches those later.
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_ConnectionType.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //正常終了
                    return;
                }


                // There is no default branch. Any other Tag leaves the own port field's state as
                // it was.
                switch ((ConnectionTypes)oItemElm.Tag)
                {
                    case ConnectionTypes.TCP:
                    case ConnectionTypes.UDP:
                        //自局ポート番号を編集可能とする
                        this.uiTextBox_Own_PortNo.IsEnabled = true;
                        break;

                    case ConnectionTypes.NON:
                        //自局ポート番号を編集不可能とする
                        this.uiTextBox_Own_PortNo.IsEnabled = false;
                        break;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// データコードを初期化する
        /// </summary>
        /// <param name="in_ProtocolType"></param>
        private void InitCodeType(ProtocolTypes in_ProtocolType = ProtocolTypes.NON)
        {
            // Rebuilds the data code list for a protocol. ModTCP gets BIN and undefined only;
            // every other protocol, including the NON default used by the constructor, gets ASCII
            // first. Clearing the items drops the current selection, so callers follow up with
            // SetCodeType. BIN exists in both layouts, so the protocol handler can always fall
            // back to it.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_CodeType.BeginInit();

                //項目削除
                this.uiComboBox_CodeType.Items.Clear();
                this.uiComboBox_CodeType.DisplayMemberPath = "Text";

                TextBlock oTextBlock;

                //ASCIIコード
                //既にModbus/TCPを選択している場合には、
                //ASCIIを入れないように対応。（パターン１）
                if (ProtocolTypes.ModTCP != in_ProtocolType)
                {         
                    oTextBlock = new TextBlock();
                    oTextBlock.Text = YeResource.GetString("ASCII");
                    oTextBlock.Tag = Codes.ASCII;
                    this.uiComboBox_CodeType.Items.Add(oTextBlock);
                }

                //バイナリコード
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("BIN");
                oTextBlock.Tag = Codes.BIN;
                this.uiComboBox_CodeType.Items.Add(oTextBlock);

                //未設定
                oTextBlock = new TextBlock();
                oTextBlock.Text = YeResource.GetString("UNDEFINED");
                oTextBlock.Tag = Codes.NON;
                this.uiComboBox_CodeType.Items.Add(oTextBlock);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_CodeType.EndInit();
            }
        }

        /// <summary>
        /// データコードを設定する
        /// </summary>
        /// <param name="in_ConnectionType"></param>
        public void SetCodeType(Codes in_ConnectionType)
        {
            // The parameter carries a Codes value matched against each item's Tag. Requesting
            // ASCII while the list was built for ModTCP finds no item and leaves the selection
            // empty, which GetCodeType then reports as NG.
            try
            {
                //コンボボックス操作開始
                this.uiComboBox_CodeType.BeginInit();

                //選択無しに初期化する
                this.uiComboBox_CodeType.SelectedIndex = -1;

                //一致する項目を選択する
                FrameworkElement oItemElm;
                foreach (object item in this.uiComboBox_CodeType.Items)
                {
                    oItemElm = item as FrameworkElement;
                    if (oItemElm != null &&
                        (Codes)oItemElm.Tag == in_ConnectionType)
                    {
                        // Selecting by element rather than by index keeps this independent of item
                        // order, which shifts when InitCodeType omits ASCII.
                        this.uiComboBox_CodeType.SelectedItem = oItemElm;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                //コンボボックス操作終了
                this.uiComboBox_CodeType.EndInit();
            }
        }

        /// <summary>
        /// データコードを取得する
        /// </summary>
        /// <returns></returns>
        public Codes GetCodeType()
        {
            // NON is only the starting value. An empty selection or a missing Tag is reported with
            // MAWErrorCode.NG.
            Codes oResult = Codes.NON;
            try
            {
                //選択項目を取得する
                FrameworkElement oItemElm;
                oItemElm = this.uiComboBox_CodeType.SelectedItem as FrameworkElement;
                if (oItemElm == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //選択項目が未選択のままである
                if (oItemElm.Tag == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }


                //戻り値設定
                oResult = (Codes)oItemElm.Tag;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return oResult;
        }

        /// <summary>
        /// データコードの活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiComboBox_CodeType_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            // Like the connection type box, any real enable change resets the data code selection
            // to NON. This is why the protocol handler applies BIN only after changing enable
            // states.
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                SetCodeType(Codes.NON);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 局番を設定する
        /// </summary>
        /// <param name="in_nNodeAddress"></param>
        public void SetNodeAddress(int in_nNodeAddress)
        {
            // Only 1 to 254 is displayed; 0, 255 or negative values leave the field blank.
            // Example: 12 shows '12', and 300 shows ''.
            try
            {
                if (in_nNodeAddress < NodeAddress_Min ||
                    in_nNodeAddress > NodeAddress_Max ||
                    in_nNodeAddress == NodeAddress_Invalid)
                {
                    this.uiTextBox_NodeAddress.Text = "";
                }
                else
                {
                    this.uiTextBox_NodeAddress.Text = in_nNodeAddress.ToString();
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 局番を取得する
        /// </summary>
        /// <returns></returns>
        public int GetNodeAddress()
        {
            // Same parsing rule as GetDstPortNo, with range 1 to 254. Example: ' 07' returns 7,
            // while '' or '255' returns NodeAddress_Invalid, 0.
            int nResult = -1;
            try
            {
                //数値以外や、空白、範囲外の場合は不正値に置き換える
                if (!int.TryParse(this.uiTextBox_NodeAddress.Text, out nResult) ||
                    nResult < NodeAddress_Min ||
                    nResult > NodeAddress_Max)
                {
                    nResult = NodeAddress_Invalid;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return nResult;
        }

        /// <summary>
        /// 局番の活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiTextBox_NodeAddress_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            // Enabling writes '1', the lowest node address, and disabling blanks the field.
            // Because only the OmrFINS branch enables it, moving away from OmrFINS clears any
            // typed node address.
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                //活性状態に従って表示を設定
                if (this.uiTextBox_NodeAddress.IsEnabled == true)
                {
                    //最小値で初期化する
                    this.uiTextBox_NodeAddress.Text = NodeAddress_Min.ToString();
                }
                else if (this.uiTextBox_NodeAddress.IsEnabled == false)
                {
                    //空白で初期化する
                    this.uiTextBox_NodeAddress.Text = "";
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 自局のポート番号を設定する
        /// </summary>
        /// <param name="in_nPortNo"></param>
        public void SetOwnPortNo(int in_nPortNo)
        {
            // result starts blank and is written in finally, so every early return leaves the
            // field blank. That covers 0, values below 256 or above 65535, and, with UDP selected,
            // OwnPortNo_Invalid1 to 3 (9997, 9999 and 0x2710, which is 10000). Example: 9999 shows
            // '9999' with TCP but '' with UDP. The UDP test reads the current selection, so
            // connection type must be set before this call.
            string result = "";
            try
            {
                //不正値、範囲外はブランクに置き換える
                if (in_nPortNo == PortNo_Invalid ||
                    in_nPortNo < PortNo_Min ||
                    in_nPortNo > PortNo_Max)
                {
                    //処理を抜ける。
                    return;
                }
                    
                //UDPコネクション時にUDP使用不可ならば、ブランクに入れ替え
                if (GetConnectionType() == ConnectionTypes.UDP)
                {
                    if (in_nPortNo == OwnPortNo_Invalid1 ||
                    in_nPortNo == OwnPortNo_Invalid2 ||
                    in_nPortNo == OwnPortNo_Invalid3)
                    {
                        return;
                    }
                }
                result = in_nPortNo.ToString();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // Runs on every path, including the early returns, so the box always ends with
                // either the accepted number or a blank.
                this.uiTextBox_Own_PortNo.Text = result;
            }

        }

        /// <summary>
        /// 自局のポート番号を取得する
        /// </summary>
        /// <returns></returns>
        public int GetOwnPortNo()
        {
            // A failed parse returns at once. int.TryParse then leaves 0 in the out value, equal
            // to PortNo_Invalid. Parsed values outside 256 to 65535 become 0, and with UDP so do
            // 9997, 9999 and 10000. Example: '10000' returns 10000 with TCP and 0 with UDP.
            int nResult = PortNo_Invalid;
            try
            {
                //数値以外や、空白を不正値に置き換える
                if (!int.TryParse(this.uiTextBox_Own_PortNo.Text, out nResult))
                {
                    //処理を抜ける
                    return nResult;
                }
                  
                //数値で範囲外、範囲内かつUDP通信時のUDP使用不可の場合は不正値に置き換える
                //範囲外か
                if ((nResult < PortNo_Min || nResult > PortNo_Max))
                {
                    // Example: '80' parses but is below 256, so 0 is returned regardless of
                    // connection type.
                    nResult = PortNo_Invalid;
                        
                }
                //範囲内である。
                else
                {
                    //UDPを使用不可な場合、不正値に置き換える
                    if ((GetConnectionType() == ConnectionTypes.UDP))
                    {
                        if (nResult == OwnPortNo_Invalid1 ||
                            nResult == OwnPortNo_Invalid2 ||
                            nResult == OwnPortNo_Invalid3)
                        {
                            nResult = PortNo_Invalid;
                        }
                    }
                }
                    
              
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return nResult;
        }

        /// <summary>
        /// 自局ポート番号の活性状態が変化した
        /// </summary>
        /// <param name="in_sender"></param>
        /// <param name="in_e"></param>
        private void uiTextBox_Own_PortNo_IsEnabledChanged(object in_sender, DependencyPropertyChangedEventArgs in_e)
        {
            // Enabling writes '256', the lowest accepted port, and disabling blanks the field. The
            // enable state itself is set by the connection type selection handler.
            try
            {
                //値が変化しない場合はスルー
                if (in_e.OldValue == in_e.NewValue)
                {
                    return;
                }

                //活性状態に従って表示を設定
                if (this.uiTextBox_Own_PortNo.IsEnabled == true)
                {
                    //最小値で初期化する
                    this.uiTextBox_Own_PortNo.Text = PortNo_Min.ToString();
                }
                else if (this.uiTextBox_Own_PortNo.IsEnabled == false)
                {
                    //空白で初期化する
                    this.uiTextBox_Own_PortNo.Text = "";
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 値をチェックする
        /// </summary>
        /// <returns>チェック結果を戻す(異常がある場合はtrueを戻す)</returns>
        public bool CheckValue()
        {
            // All four checks run, with no early exit, so every invalid field turns red in one
            // pass rather than only the first. The count matters only as zero versus non-zero.
            // True means at least one error, matching the inverted convention of the individual
            // checks.
            int nErrorCount = 0;
            try
            {
                if (CheckValue_Dst_IPAddress())
                {
                    //NGカウントを1つ加算する
                    nErrorCount++;
                }

                if (CheckValue_Dst_PortNo())
                {
                    //NGカウントを1つ加算する
                    nErrorCount++;
                }

                if (CheckValue_NodeAddress())
                {
                    //NGカウントを1つ加算する
                    nErrorCount++;
                }

                if (CheckValue_Own_PortNo())
                {
                    //NGカウントを1つ加算する
                    nErrorCount++;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return nErrorCount > 0 ? true : false;
        }

        /// <summary>
        /// IPアドレスをチェックします。
        /// </summary>
        /// <param name="in_IPAddress"></param>
        /// <returns>異常がある場合はtrueを戻す</returns>
        private bool CheckIPAddress(System.Net.IPAddress in_IPAddress)
        {
            bool result = true;
            try
            {
                if (in_IPAddress == null)
                {
                    return result;
                }
        
                //"0.0.0.0"（全て使用）はNG。
                if (in_IPAddress.ToString() == "0.0.0.0")
                {
                    return result;
                }

                //"255.255.255.255"（ブロードキャスト）はNG。
                if (in_IPAddress.ToString() == "255.255.255.255")
                {
                    return result;
                }

                //"127.x.x.x"（ループバック）はNG。
                if (in_IPAddress.GetAddressBytes()[0] == 127)
                {
                    // GetAddressBytes()[0] is the first octet, so the whole 127.x.x.x range is
                    // rejected, not only 127.0.0.1.
                    return result;
                }

                // Reached only when no rejection matched; this is the single path that reports a
                // valid address.
                result = false;

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return result;
        }

        /// <summary>
        /// 相手局ＩＰアドレスをチェックする
        /// </summary>
        /// <returns>チェック結果を戻す(異常がある場合はtrueを戻す)</returns>
        private bool CheckValue_Dst_IPAddress()
        {
            // The control's original background is captured on the first call, before any red can
            // be applied, and reused to undo the red later. A disabled field always passes and
            // gets its original background back. An enabled one passes only when CheckIPAddress
            // reports no error.
            bool bResult = false;
            try
            {
                if (this.BackgroundBrush_Dst_IPAddress == null)
                {
                    //初期値を保持する
                    this.BackgroundBrush_Dst_IPAddress = this.uiIPAddr_Dst_IPAddress.Background;
                }

                //編集可能か
                if (!this.uiIPAddr_Dst_IPAddress.IsEnabled)
                {
                    //初期値戻し
                    this.uiIPAddr_Dst_IPAddress.Background = this.BackgroundBrush_Dst_IPAddress;
                }
                else
                {
                    //値が完全に埋まっていない、0.0.0.0ではない、127. 以外で始まっていないかをチェックします。
                    if (!CheckIPAddress(this.uiIPAddr_Dst_IPAddress.IPAddress))
                    {
                        this.uiIPAddr_Dst_IPAddress.Background = this.BackgroundBrush_Dst_IPAddress;
                    }
                    else
                    {
                        //背景色を赤くする
                        this.uiIPAddr_Dst_IPAddress.Background = new SolidColorBrush(Colors.Red);
                        // A new red brush is made for each failure. The stored original brush is
                        // never replaced, so the next passing check can still restore it.
                        bResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bResult;
        }

        /// <summary>
        /// 相手局ポート番号をチェックする
        /// </summary>
        /// <returns>チェック結果を戻す(異常がある場合はtrueを戻す)</returns>
        private bool CheckValue_Dst_PortNo()
        {
            // Besides checking 256 to 65535 when enabled, a passing value is written back in
            // canonical decimal form. For example, ' 0300' becomes '300', so GetDstPortNo and the
            // saved data see plain digits. Failing text keeps its content and only turns red.
            bool bResult = false;
            try
            {
                if (this.BackgroundBrush_Dst_PortNo == null)
                {
                    //初期値を保持する
                    this.BackgroundBrush_Dst_PortNo = this.uiTextBox_Dst_PortNo.Background;
                }

                //編集可能か
                if (!this.uiTextBox_Dst_PortNo.IsEnabled)
                {
                    //初期値戻し
                    this.uiTextBox_Dst_PortNo.Background = this.BackgroundBrush_Dst_PortNo;
                }
                else
                {
                    int nResult;

                    //数値で範囲内
                    if (int.TryParse(this.uiTextBox_Dst_PortNo.Text, out nResult) &&
                        PortNo_Min <= nResult && nResult <= PortNo_Max)
                    {
                        //初期値戻し
                        this.uiTextBox_Dst_PortNo.Background = this.BackgroundBrush_Dst_PortNo;

                        //入力値を"10"進数に準拠化する
                        this.uiTextBox_Dst_PortNo.Text = nResult.ToString();
                    }
                    else
                    {
                        //背景色を赤くする
                        this.uiTextBox_Dst_PortNo.Background = new SolidColorBrush(Colors.Red);
                        bResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bResult;
        }

        /// <summary>
        /// 局番をチェックする
        /// </summary>
        /// <returns>チェック結果を戻す(異常がある場合はtrueを戻す)</returns>
        private bool CheckValue_NodeAddress()
        {
            // Same pattern for the node address with range 1 to 254. For example, '007' passes and
            // is rewritten as '7', while '0' or '255' turns the field red. Only the OmrFINS branch
            // of the protocol handler enables this field, so with other protocols it always
            // passes.
            bool bResult = false;
            try
            {
                if (this.BackgroundBrush_NodeAddress == null)
                {
                    //初期値を保持する
                    this.BackgroundBrush_NodeAddress = this.uiTextBox_NodeAddress.Background;
                }

                //編集可能か
                if (!this.uiTextBox_NodeAddress.IsEnabled)
                {
                    //初期値戻し
                    this.uiTextBox_NodeAddress.Background = this.BackgroundBrush_NodeAddress;
                }
                else
                {
                    int nResult;

                    //数値で範囲内
                    if (int.TryParse(this.uiTextBox_NodeAddress.Text, out nResult) &&
                        NodeAddress_Min <= nResult && nResult <= NodeAddress_Max)
                    {
                        //初期値戻し
                        this.uiTextBox_NodeAddress.Background = this.BackgroundBrush_NodeAddress;

                        //入力値を"10"進数に準拠化する
                        this.uiTextBox_NodeAddress.Text = nResult.ToString();
                    }
                    else
                    {
                        //背景色を赤くする
                        this.uiTextBox_NodeAddress.Background = new SolidColorBrush(Colors.Red);
                        bResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bResult;
        }

        /// <summary>
        /// 自局ポート番号をチェックする
        /// </summary>
        /// <param name="in_nPortNo"></param>
        /// <returns>異常がある場合はtrueを戻す</returns>
        private bool CheckOwnPortNo(int in_nPortNo)
        {
            // Returns true, meaning error, for values outside 256 to 65535, and with UDP selected
            // also for 9997, 9999 and 10000. These rules match SetOwnPortNo and GetOwnPortNo, so a
            // value passing here is kept by both.
            bool result = true;
            try
            {
                if (in_nPortNo < PortNo_Min || in_nPortNo > PortNo_Max)
                {
                    return result;
                }
                if (GetConnectionType() == ConnectionTypes.UDP)
                {
                    if (in_nPortNo == OwnPortNo_Invalid1 ||
                        in_nPortNo == OwnPortNo_Invalid2 ||
                        in_nPortNo == OwnPortNo_Invalid3)
                    {
                        return result;
                    }
                }

                result = false;
               
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return result;
        }

        /// <summary>
        /// 自局ポート番号の設定値をチェックする
        /// </summary>
        /// <returns>チェック結果を戻す(異常がある場合はtrueを戻す)</returns>
        private bool CheckValue_Own_PortNo()
        {
            // Parsing happens here, while range and UDP rules live in CheckOwnPortNo, whose true
            // result means error, hence the negation. Example with UDP: '9998' passes and stays,
            // and '9999' turns red. A passing value is rewritten in canonical decimal form.
            bool bResult = false;
            try
            {
                if (this.BackgroundBrush_Own_PortNo == null)
                {
                    //初期値を保持する
                    this.BackgroundBrush_Own_PortNo = this.uiTextBox_Own_PortNo.Background;
                }

                //編集可能か
                if (!this.uiTextBox_Own_PortNo.IsEnabled)
                {
                    //初期値戻し
                    this.uiTextBox_Own_PortNo.Background = this.BackgroundBrush_Own_PortNo;
                }
                else
                {
                    int nResult;

                    //数値で範囲内かつコネクション種別で使用可能な場合、初期値に戻す
                    if (int.TryParse(this.uiTextBox_Own_PortNo.Text, out nResult) && 
                        (!CheckOwnPortNo(nResult)))
                    {
                        //初期値戻し
                        this.uiTextBox_Own_PortNo.Background = this.BackgroundBrush_Own_PortNo;

                        //入力値を"10"進数に準拠化する
                        this.uiTextBox_Own_PortNo.Text = nResult.ToString();
                    }
                    else
                    {
                        //背景色を赤くする
                        this.uiTextBox_Own_PortNo.Background = new SolidColorBrush(Colors.Red);
                        bResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bResult;
        }

        /// <summary>
        /// プロパティデータを設定する
        /// </summary>
        /// <param name="in_PropertyData">プロパティデータ</param>
        public void SetPropertyData(object in_PropertyData)
        {
            // Expects a CCommunicationSetting. A wrong or null argument is reported as PARAM_ERR,
            // and a null entry from GetMA_PLC_ConnectSetting(1) as NG.
            try
            {
                //受け取り型に変換する
                var stPropertyData = in_PropertyData as CCommunicationSetting;
                if (stPropertyData == null)
                {
					//内部パラメータ異常
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // Values are applied in dependency order: passive mode before destination address
                // and port, protocol before connection type and code, and connection type before
                // own port. Each enable-driven reset therefore happens before the stored value
                // lands, and SetOwnPortNo sees the stored connection for its UDP check. The
                // address text is assigned directly, without the range filtering the port and node
                // setters apply.
                var stPropertyInfo = stPropertyData.GetMA_PLC_ConnectSetting(1);
                if (stPropertyInfo == null)
                {
				    //内部異常
					CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //本装置受動オープン指定
                SetPassiveMode(stPropertyInfo.PassiveMode);

                //相手局IPアドレス
                this.uiIPAddr_Dst_IPAddress.Text = stPropertyInfo.DstIPAddress;

                //相手局ポート番号
                SetDstPortNo(stPropertyInfo.DstPortNo);

                //プロトコル
                SetProtocolType(stPropertyInfo.ProtocolType);

                //コネクション種別
                SetConnectionType(stPropertyInfo.ConnectionType);

                //データコード
                SetCodeType(stPropertyInfo.Code);

                //局番
                SetNodeAddress(stPropertyInfo.NodeAddress);

                //自局ポート番号
                SetOwnPortNo(stPropertyInfo.OwnPortNo);

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// OKボタン押下時、ダイアログを閉じてもよいか
        /// </summary>
        public bool IsCanOKClose()
        {
            // A missing project is reported as NG. When CheckValue finds any invalid field, a
            // warning titled with App.GetTitle() is shown and false is returned, so the dialog
            // should stay open. The red backgrounds set by CheckValue remain to show which fields
            // failed.
            bool bResult = false;
            try
            {
                //プロジェクトをロードしているかチェック
                if (CData.GetInstance().ProjectData == null)
                {
                    //内部異常
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //値をチェックする
                if (CheckValue())
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"), App.GetTitle(),
                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                    return bResult;
                }

                //正常終了
                bResult = true;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return bResult;
        }     

        /// <summary>
        /// プロパティデータを受け取る
        /// </summary>
        /// <param name="io_PropertyData">プロパティ情報</param>
        public void GetPropertyData(ref object io_PropertyData)
        {
            // Writes each control's current value into the entry returned by
            // GetMA_PLC_ConnectSetting(1) on the passed object; the ref argument itself is never
            // reassigned. Invalid numeric text is stored as 0 by the getters. The address is
            // copied as raw text, blank when that field is disabled. Each combo box getter reports
            // an empty selection as NG, so every box needs a selection, NON included, before this
            // runs.
            try
            {
                var stPropertyData = io_PropertyData as CCommunicationSetting;
                if (stPropertyData == null)
                {
					//内部パラメータ異常
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                var stPropertyInfo = stPropertyData.GetMA_PLC_ConnectSetting(1);
                if (stPropertyInfo == null)
                {
				    //内部異常
					CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //本装置受動オープン指定
                stPropertyInfo.PassiveMode = GetPassiveMode();

                //相手局IPアドレス
                stPropertyInfo.DstIPAddress = this.uiIPAddr_Dst_IPAddress.Text;

                //相手局ポート番号
                stPropertyInfo.DstPortNo = GetDstPortNo();

                //プロトコル
                stPropertyInfo.ProtocolType = GetProtocolType();

                //コネクション種別
                stPropertyInfo.ConnectionType = GetConnectionType();

                //データコード
                stPropertyInfo.Code = GetCodeType();

                //局番
                stPropertyInfo.NodeAddress = GetNodeAddress();

                //自局ポート番号
                stPropertyInfo.OwnPortNo = GetOwnPortNo();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion
    }
}
