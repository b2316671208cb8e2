/*
 * Drives a tabbed information panel that shows check errors, alarms and warnings, axis status,
 * input and output signal states and a diagnostics table, reacting to events raised by the
 * CFunctionManager singleton. On first load it subscribes to CheckResult, StatusChanged and
 * MonitorRequest. StatusChanged clears grids and calls UpdateTabStatus, which shows or collapses
 * tabs from the Online and ProjectOpen flags, while tab selection changes register or unregister
 * monitor data ids with the manager. Each MonitorRequest polls only the selected tab: it fetches a
 * DataTable with GetMonitorData, reshapes axis and signal data into display tables of text and
 * Brush columns, and replaces the grid's DataContext only when the rows differ from what is shown.
 * Axis names and signal lists come from the current project in the CData singleton, and every
 * handler passes exceptions to CMAException.ThrowException.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Resources;

namespace MAWorks.Presentation.InfoArea {
    /// <summary>
    /// InfoAreaControl.xaml の相互作用ロジック
    /// </summary>
    public partial class InfoAreaControl : UserControl {

        //-----------------------------------------------------
        // 定数
        //-----------------------------------------------------
        private const GetMonitorIds ALARM_MONID = GetMonitorIds.AlarmWarning;
        private const GetMonitorIds AXSTS_MONID = GetMonitorIds.AxisStatus;
        private const GetMonitorIds INSTS_MONID = GetMonitorIds.InputStatus;
        private const GetMonitorIds OTSTS_MONID = GetMonitorIds.OutputStatus;
        private const GetMonitorIds CMSTS_MONID = GetMonitorIds.EthernetDiag;

        // カラーコード
        private static readonly Brush GrayBrush = new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCC));
        /// <summary>
        /// Backgrounds shared by every row built in AddAxisStatusRow and FormalizeSignalStatus:
        /// GrayBrush fills NORMAL_BACKGROUND, DarkGrayBrush marks an axis flag that is off,
        /// LightGreenBrush marks servo-on, positioning-complete, home, DEC and an ON input or
        /// output signal, LightRedBrush marks alarm and warning, and LightYellowBrush marks P.OT
        /// and N.OT. They are static, so all rows hold the same Brush instances, which keeps
        /// DataRowComparer comparisons between an old and a new table equal when the flags are
        /// unchanged.
        /// </summary>
        private static readonly Brush DarkGrayBrush = new SolidColorBrush(Color.FromRgb(0x99, 0x99, 0x99));
        private static readonly Brush LightGreenBrush = new SolidColorBrush(Color.FromRgb(0xB3, 0xFF, 0xB3));
        private static readonly Brush LightRedBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x66, 0x66));
        private static readonly Brush LightYellowBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0x97));

        //--------------------
        // Axis Status表用
        //--------------------
        private static readonly string AXSTS_COL_NORMAL_BACKGROUND = "NORMAL_BACKGROUND";
        /// <summary>
        /// Column keys of the axis display table created by NewAxisStatusDataTable and filled by
        /// AddAxisStatusRow. Each text column has a matching _BACKGROUND column that holds the
        /// Brush chosen from the same flag, so a text key and its background key must be renamed
        /// together in both methods.
        /// </summary>
        private static readonly string AXSTS_COL_AXISNAME = "AXISNAME";
        private static readonly string AXSTS_COL_SERVOMODEL = "SERVOMODEL";
        private static readonly string AXSTS_COL_FB_POSITION = "FB_POSITION";
        private static readonly string AXSTS_COL_FB_SPEED = "FB_SPEED";
        private static readonly string AXSTS_COL_SVON = "SVON";
        private static readonly string AXSTS_COL_SVON_BACKGROUND = "SVON_BACKGROUND";
        private static readonly string AXSTS_COL_ALARM = "ALARM";
        private static readonly string AXSTS_COL_ALARM_BACKGROUND = "ALARM_BACKGROUND";
        private static readonly string AXSTS_COL_WARNING = "WARNING";
        private static readonly string AXSTS_COL_WARNING_BACKGROUND = "WARNING_BACKGROUND";
        private static readonly string AXSTS_COL_COIN = "COIN";
        private static readonly string AXSTS_COL_COIN_BACKGROUND = "COIN_BACKGROUND";
        private static readonly string AXSTS_COL_P_OT = "P_OT";
        private static readonly string AXSTS_COL_P_OT_BACKGROUND = "P_OT_BACKGROUND";
        private static readonly string AXSTS_COL_N_OT = "N_OT";
        private static readonly string AXSTS_COL_N_OT_BACKGROUND = "N_OT_BACKGROUND";
        private static readonly string AXSTS_COL_HOME = "HOME";
        private static readonly string AXSTS_COL_HOME_BACKGROUND = "HOME_BACKGROUND";
        private static readonly string AXSTS_COL_DEC = "DEC";
        private static readonly string AXSTS_COL_DEC_BACKGROUND = "DEC_BACKGROUND";

        //--------------------
        // I/O Status表用
        //--------------------
        private static readonly string INOUTSTS_COL_NAME_FORMAT = "NAME_{0}";
        /// <summary>
        /// Format strings for the signal display table. The {0} slot takes the 1-based display
        /// column, so with three columns a row has NAME_1, VALUE_1, BACKGROUND_1 up to NAME_3,
        /// VALUE_3, BACKGROUND_3; NewSignalStatusDataTable and FormalizeSignalStatus must format
        /// with the same index.
        /// </summary>
        private static readonly string INOUTSTS_COL_VALUE_FORMAT = "VALUE_{0}";
        private static readonly string INOUTSTS_COL_BACKGROUND_FORMAT = "BACKGROUND_{0}";


        //-----------------------------------------------------
        // 変数
        //-----------------------------------------------------
        /// <summary>
        /// Load処理済みかどうか
        /// </summary>
        private bool IsExecLoadedInit;

        //----------
        // アクセサ
        //----------
        /// <summary> 情報エリアコントロールのコンフィグ取得 </summary>
        private CInfoAreaConfig InfoAreaConfig {
            // Read again through the CData singleton on every access, so a changed column count in
            // the settings takes effect at the next poll without reloading this control.
            get { return CData.GetInstance().Setting.WindowConfig.InfoAreaConfig; }
        }

        /// <summary> 現在プロジェクトのチャート定義取得 </summary>
        private CChartDef ChartDef {
            get {
                // Guards every later use of the chart definition: with no project open the getter
                // raises an MAWErrorCode.NG error through CMAException instead of returning a
                // value.
                if (CData.GetInstance().ProjectData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return CData.GetInstance().ProjectData.ChartDef;
            }
        }


        //-----------------------------------------------------
        // コントロールイベント
        //-----------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InfoAreaControl() {
            InitializeComponent();
            // Cleared here and set only by UserControl_Loaded, so the event subscriptions below
            // happen once for the life of this instance.
            IsExecLoadedInit = false;
        }

        /// <summary>
        /// コントロールのLoaded処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // WPF can raise Loaded more than once, for example when the control is removed
                // from and added back to the visual tree; without this guard the three handlers
                // would be subscribed again and each manager event would run them several times.
                if (IsExecLoadedInit) {
                    return;
                }

                IsExecLoadedInit = true;

                // イベント登録
                CFunctionManager.GetInstance().CheckResult += InfoAreaControl_CheckResult;
                // The handlers stay subscribed to the singleton; nothing here removes them, so
                // they run for as long as the manager raises its events.
                CFunctionManager.GetInstance().StatusChanged += InfoAreaControl_StatusChanged;
                CFunctionManager.GetInstance().MonitorRequest += InfoAreaControl_MonitorRequest;

                // 表示状態初期化
                UpdateTabStatus();

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// チェック結果取得イベントハンドラ
        /// </summary>
        /// <param name="in_Sender"></param>
        /// <param name="in_Value"></param>
        private void InfoAreaControl_CheckResult(object in_Sender, DataTable in_Value) {
            // Counter for the 1-based sequence written into the "No" column.
            int count = 0;
            try {
                //-----------------
                // No の再採番
                //-----------------
                string sort = "RowNo,Page,StartTime";
                // An empty filter selects all rows, ordered ascending by RowNo, then Page, then
                // StartTime. The rows stay in the table; only their "No" values change. For
                // example, rows with RowNo 2, 1 and 1 with pages 3 and 1 receive No 3, 2 and 1,
                // the RowNo 1 row on page 1 getting 1.
                DataRow[] rows = in_Value.Select("", sort);
                foreach (DataRow row in rows) {
                    row["No"] = ++count;
                }

                // テーブルを設定
                uiErrorTabContentControl.uiErrorGrid.DataContext = in_Value.DefaultView;

                // エラー状態をEtherCATエラータブに設定
                if (0 < in_Value.Rows.Count) {
                    // エラーがある場合は、エラータブ表示 & エラータブを赤色に変更
                    uiInfoTabControl.SelectedIndex = 0;
                    // Any row at all switches to the tab at index 0 and paints the error tab red.
                    // An empty table only restores black text and leaves the current selection
                    // untouched.
                    uiErrorTab.Foreground = new SolidColorBrush(Colors.Red);

                } else {
                    // エラーがない場合はエラータブを黒色に変更
                    // ※他タブで「警告あり」などが有効となっている可能性あり
                    //   エラータブの元の色に戻すため、初期化ではない
                    uiErrorTab.Foreground = new SolidColorBrush(Colors.Black);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 内部状態変更通知イベントハンドラ
        /// </summary>
        /// <param name="in_Sender"></param>
        /// <param name="in_oldValue"></param>
        private void InfoAreaControl_StatusChanged(object in_Sender, int in_oldValue) {
            // in_oldValue is the status value before the change; each block below is entered only
            // when CompareStatus reports on one flag against that value, so several blocks can run
            // for one notification.
            try {
                CFunctionManager funcManager = CFunctionManager.GetInstance();

                //---------------------------------
                // 「プロジェクトあり」の判定
                //---------------------------------
                // 内部状態(コントロールの表示状態)の変更有無
                if (funcManager.CompareStatus(in_oldValue, (int)StatusValue.ProjectOpen)) {
                    // Opening and closing a project take the same steps: the error and alarm tab
                    // headers go back to black and all six grids are unbound, so no data from the
                    // previous project remains, then tab visibility is recalculated for the new
                    // state.
                    if (funcManager.GetStatus(StatusValue.ProjectOpen)) {
                        //---------------------------------
                        // 「プロジェクトあり」の変更時
                        //---------------------------------
                        // タブ（文字）の色を初期化
                        uiErrorTab.Foreground = new SolidColorBrush(Colors.Black);
                        // Setting DataContext to null also matters for the monitor methods, which
                        // treat a null DataContext as "nothing shown" and force a rebind on the
                        // next non-empty poll.
                        uiErrorTabContentControl.uiErrorGrid.DataContext = null;

                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Black);
                        uiAlarmTabContentControl.uiAlarmGrid.DataContext = null;

                        uiAxstsTabContentControl.uiAxstsGrid.DataContext = null;
                        uiInstsTabContentControl.uiInstsGrid.DataContext = null;
                        uiOutstsTabContentControl.uiOutstsGrid.DataContext = null;
                        uiCmstsTabContentControl.uiCmstsGrid.DataContext = null;

                        // 表示状態を更新
                        UpdateTabStatus();

                    } else {
                        //---------------------------------
                        // 「プロジェクトなし」の変更時
                        //---------------------------------
                        // タブ（文字）の色を初期化
                        uiErrorTab.Foreground = new SolidColorBrush(Colors.Black);
                        uiErrorTabContentControl.uiErrorGrid.DataContext = null;

                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Black);
                        uiAlarmTabContentControl.uiAlarmGrid.DataContext = null;

                        uiAxstsTabContentControl.uiAxstsGrid.DataContext = null;
                        uiInstsTabContentControl.uiInstsGrid.DataContext = null;
                        uiOutstsTabContentControl.uiOutstsGrid.DataContext = null;
                        uiCmstsTabContentControl.uiCmstsGrid.DataContext = null;

                        // 表示状態を更新
                        UpdateTabStatus();
                    }
                }


                //---------------------------------------------------
                // 「オンラインあり」「表示切り替え可」の判定
                //---------------------------------------------------
                if (funcManager.CompareStatus(in_oldValue
                                            , (int)StatusValue.Online)) {

                    // The online switch resets only the alarm header and the four monitor grids;
                    // the error tab keeps its check results and red or black header.
                    if (funcManager.GetStatus(StatusValue.Online)) {
                        //---------------------------------
                        // 「オンラインあり」の変更時
                        //---------------------------------
                        // タブ（文字）の色を初期化
                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Black);
                        uiAxstsTabContentControl.uiAxstsGrid.DataContext = null;
                        uiInstsTabContentControl.uiInstsGrid.DataContext = null;
                        uiOutstsTabContentControl.uiOutstsGrid.DataContext = null;
                        uiCmstsTabContentControl.uiCmstsGrid.DataContext = null;

                        // 表示状態を更新
                        UpdateTabStatus();

                        // モニター定義登録
                        if (uiInfoTabControl.SelectedItem == uiAlarmTab) {
                            // Re-registers the monitor id of the tab that is already selected.
                            // Going online does not change the selection, so
                            // uiInfoTabControl_SelectionChanged, which normally registers ids,
                            // would not run for that tab and its data would never be requested.
                            CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AlarmWarning, true);
                        } else if (uiInfoTabControl.SelectedItem == uiAxstsTab) {
                            CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AxisStatus, true);
                        } else if (uiInfoTabControl.SelectedItem == uiInstsTab) {
                            CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.InputStatus, true);
                        } else if (uiInfoTabControl.SelectedItem == uiOutstsTab) {
                            CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.OutputStatus, true);
                        } else if (uiInfoTabControl.SelectedItem == uiCmstsTab) {
                            CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.EthernetDiag, true);
                        }

                    } else {
                        //---------------------------------
                        // 「オンラインなし」の変更時
                        //---------------------------------
                        // タブ（文字）の色を初期化
                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Black);
                        // Going offline clears the monitor grids so that stale values are not
                        // shown when the tabs are visible again; UpdateTabStatus then collapses
                        // the monitor tabs or the whole control.
                        uiAxstsTabContentControl.uiAxstsGrid.DataContext = null;
                        uiInstsTabContentControl.uiInstsGrid.DataContext = null;
                        uiOutstsTabContentControl.uiOutstsGrid.DataContext = null;
                        uiCmstsTabContentControl.uiCmstsGrid.DataContext = null;

                        // 表示状態を更新
                        UpdateTabStatus();
                    }
                }

                // アラーム／ワーニング状態変更判定
                if (funcManager.CompareStatus(in_oldValue
                                             , (int)StatusValue.Alarm)
                 || funcManager.CompareStatus(in_oldValue
                                             , (int)StatusValue.Warning)) {

                    // The header is red while either flag is set and black only when both are
                    // clear, so clearing an alarm while a warning is still active keeps it red.
                    bool isAlarm = CFunctionManager.GetInstance().GetStatus(StatusValue.Alarm);
                    bool isWarning = CFunctionManager.GetInstance().GetStatus(StatusValue.Warning);
                    if (!isAlarm && !isWarning) {
                        // アラーム／ワーニングなしに変更時
                        // アラーム・ワーニングタブ（文字）を黒色に変更
                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Black);

                    } else {
                        // アラーム／ワーニング状態に変更時
                        uiAlarmTab.Foreground = new SolidColorBrush(Colors.Red);
                    }
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// オンライン状態に合わせて、タブの表示を更新します。
        /// </summary>
        private void UpdateTabStatus() {
            // Visibility follows a fixed precedence: Online shows all six tabs, otherwise
            // ProjectOpen shows only the error and alarm tabs, otherwise the whole control and
            // every tab are collapsed.
            try {
                CFunctionManager manager = CFunctionManager.GetInstance();

                // オンライン状態の場合
                if (manager.GetStatus(StatusValue.Online)) {
                    this.Visibility = Visibility.Visible;

                    uiErrorTab.Visibility = Visibility.Visible;
                    uiAlarmTab.Visibility = Visibility.Visible;
                    uiAxstsTab.Visibility = Visibility.Visible;
                    uiInstsTab.Visibility = Visibility.Visible;
                    uiOutstsTab.Visibility = Visibility.Visible;
                    uiCmstsTab.Visibility = Visibility.Visible;

                    // エラータブ開く
                    if (uiInfoTabControl.SelectedItem == null) {
                        // Only an empty selection is replaced; a monitor tab that was already
                        // selected stays selected when going online.
                        uiInfoTabControl.SelectedItem = uiErrorTab;
                    }

                    // プロジェクトを開いている場合
                } else if (manager.GetStatus(StatusValue.ProjectOpen)) {
                    this.Visibility = Visibility.Visible;

                    uiErrorTab.Visibility = Visibility.Visible;
                    uiAlarmTab.Visibility = Visibility.Visible;
                    uiAxstsTab.Visibility = Visibility.Collapsed;
                    uiInstsTab.Visibility = Visibility.Collapsed;
                    uiOutstsTab.Visibility = Visibility.Collapsed;
                    uiCmstsTab.Visibility = Visibility.Collapsed;

                    // エラータブもアラーム・ワーニングタブ以外選択中の場合、エラータブを開く
                    if (uiInfoTabControl.SelectedItem != uiErrorTab && uiInfoTabControl.SelectedItem != uiAlarmTab) {
                        // Collapsed monitor tabs must not stay selected, so any selection other
                        // than the error or alarm tab, including none, moves to the error tab,
                        // which raises SelectionChanged and unregisters the removed tab's monitor
                        // id.
                        uiInfoTabControl.SelectedItem = uiErrorTab;
                    }

                    // プロジェクトを開いていない場合
                } else {
                    this.Visibility = Visibility.Collapsed;

                    uiErrorTab.Visibility = Visibility.Collapsed;
                    uiAlarmTab.Visibility = Visibility.Collapsed;
                    uiAxstsTab.Visibility = Visibility.Collapsed;
                    uiInstsTab.Visibility = Visibility.Collapsed;
                    uiOutstsTab.Visibility = Visibility.Collapsed;
                    uiCmstsTab.Visibility = Visibility.Collapsed;
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// モニターデータ更新要求イベントハンドラ
        /// </summary>
        private void InfoAreaControl_MonitorRequest() {
            try {
                // 情報エリアコントロール全体が展開していない場合は処理しない
                Expander expander = (Expander)Parent;
                // A collapsed expander hides the panel, so the poll is skipped and the grids keep
                // their last tables until it is expanded again.
                if (!expander.IsExpanded) {
                    return;
                }

                // Only the selected tab is refreshed on each request; the error tab and an empty
                // selection match no branch, because their content arrives through CheckResult.
                if (uiInfoTabControl.SelectedItem == uiAlarmTab) {
                    // アラーム・ワーニングタブ
                    MonitorRequest_Alarm();
                } else if (uiInfoTabControl.SelectedItem == uiAxstsTab) {
                    // Axis Statusタブ
                    MonitorRequest_Axsts();
                } else if (uiInfoTabControl.SelectedItem == uiInstsTab) {
                    // Input Statusタブ
                    MonitorRequest_Insts();
                } else if (uiInfoTabControl.SelectedItem == uiOutstsTab) {
                    // Output Statusタブ
                    MonitorRequest_Outsts();
                } else if (uiInfoTabControl.SelectedItem == uiCmstsTab) {
                    // EtherCAT Statusタブ
                    MonitorRequest_Cmsts();
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// アラーム・ワーニングタブのモニターデータ更新要求
        /// </summary>
        private void MonitorRequest_Alarm() {
            // Counter for the 1-based "NO" sequence added to a fetched alarm table.
            int count = 0;
            try {
                bool isUpdate = false;
                DataTable dt = null;
                // The table currently bound to the grid, or null after a reset; it is the
                // reference for deciding whether to rebind.
                DataTable dtShown = (DataTable)uiAlarmTabContentControl.uiAlarmGrid.DataContext;

                //---------------------
                // 画面表示制御
                //---------------------
                bool isAlarm = CFunctionManager.GetInstance().GetStatus(StatusValue.Alarm);
                bool isWarning = CFunctionManager.GetInstance().GetStatus(StatusValue.Warning);
                // With neither flag set, dt stays null, so a shown table is replaced by null and
                // the list is cleared, and no monitor data is fetched.
                if (!isAlarm && !isWarning) {
                    // アラーム／ワーニングなしの場合
                    // アラーム・ワーニング一覧非表示
                    if (dtShown != null) {
                        isUpdate = true;
                    }
                    // アラーム／ワーニングありの場合
                } else {
                    //---------------------
                    // 画面表示
                    //---------------------
                    // モニター定義よりアラーム・ワーニング情報取得
                    dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.AlarmWarning, null);

                    // アラーム／ワーニングありでデータが取得できなかったらデータなしにする
                    if (dt == null || dt.Rows.Count <= 0) {
                        // An active alarm or warning with no rows fetched also clears the grid,
                        // with dt being null or the empty table that was returned.
                        if (dtShown != null) {
                            isUpdate = true;
                        }
                        // アラーム／ワーニングありでデータが取得できたら表示
                    } else {
                        // 連番追加
                        dt.Columns.Add("NO", typeof(uint));
                        foreach (DataRow row in dt.Rows) {
                            row["NO"] = ++count;
                        }

                        if (dtShown == null) {
                            isUpdate = true;
                        } else if (!dtShown.AsEnumerable().SequenceEqual(dt.AsEnumerable(), DataRowComparer.Default)) {
                            isUpdate = true;
                        }
                    }
                }

                if (isUpdate) {
                    // When the data is unchanged the old table stays bound and the new one is
                    // discarded.
                    uiAlarmTabContentControl.uiAlarmGrid.DataContext = dt;
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Axis Statusタブのモニターデータ更新要求
        /// </summary>
        private void MonitorRequest_Axsts() {
            try {
                bool isUpdate = false;
                DataTable dt = null;
                // Holds the display table built from the raw data, or null when there is nothing
                // to show.
                DataTable dtFormal = null;
                DataTable dtShown = (DataTable)uiAxstsTabContentControl.uiAxstsGrid.DataContext;

                // モニター定義よりAxis Status情報取得
                dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.AxisStatus, null);

                // データを画面用に整形する
                dtFormal = FormalizeAxisStatus(dt);

                // Decision used by all monitor tabs: clear only if something is shown, bind if
                // nothing is shown yet, otherwise rebind only when some row value differs, using
                // the shared brushes so that an unchanged flag compares equal.
                if (dtFormal == null || dtFormal.Rows.Count <= 0) {
                    if (dtShown != null) {
                        isUpdate = true;
                    }

                } else if (dtShown == null) {
                    isUpdate = true;

                } else if (!dtShown.AsEnumerable().SequenceEqual(dtFormal.AsEnumerable(), DataRowComparer.Default)) {
                    isUpdate = true;
                }

                if (isUpdate) {
                    // テーブルを設定
                    uiAxstsTabContentControl.uiAxstsGrid.DataContext = dtFormal;
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 軸情報テーブル作成します。
        /// </summary>
        /// <returns>軸情報テーブル</returns>
        private DataTable NewAxisStatusDataTable() {
            // The table is created before the try block, so it is returned even if a column add
            // fails after ThrowException; the column order and types here are what
            // AddAxisStatusRow fills by name.
            DataTable dt = new DataTable();
            try {
                // 正常時背景色
                dt.Columns.Add(AXSTS_COL_NORMAL_BACKGROUND, typeof(Brush));
                // 軸名
                dt.Columns.Add(AXSTS_COL_AXISNAME, typeof(string));
                // サーボモデル名
                dt.Columns.Add(AXSTS_COL_SERVOMODEL, typeof(string));
                // 現在位置
                dt.Columns.Add(AXSTS_COL_FB_POSITION, typeof(string));
                // 現在速度
                dt.Columns.Add(AXSTS_COL_FB_SPEED, typeof(string));
                // サーボオン表示
                dt.Columns.Add(AXSTS_COL_SVON, typeof(string));
                // サーボオン表示背景色
                dt.Columns.Add(AXSTS_COL_SVON_BACKGROUND, typeof(Brush));
                // アラーム表示
                dt.Columns.Add(AXSTS_COL_ALARM, typeof(string));
                // アラーム表示背景色
                dt.Columns.Add(AXSTS_COL_ALARM_BACKGROUND, typeof(Brush));
                // ワーニング表示
                dt.Columns.Add(AXSTS_COL_WARNING, typeof(string));
                // ワーニング表示背景色
                dt.Columns.Add(AXSTS_COL_WARNING_BACKGROUND, typeof(Brush));
                // 位置決め完了表示
                dt.Columns.Add(AXSTS_COL_COIN, typeof(string));
                // 位置決め完了表示背景色
                dt.Columns.Add(AXSTS_COL_COIN_BACKGROUND, typeof(Brush));
                // P.OT表示
                dt.Columns.Add(AXSTS_COL_P_OT, typeof(string));
                // P.OT表示背景色
                dt.Columns.Add(AXSTS_COL_P_OT_BACKGROUND, typeof(Brush));
                // N.OT表示
                dt.Columns.Add(AXSTS_COL_N_OT, typeof(string));
                // N.OT表示背景色
                dt.Columns.Add(AXSTS_COL_N_OT_BACKGROUND, typeof(Brush));
                // 原点復帰表示
                dt.Columns.Add(AXSTS_COL_HOME, typeof(string));
                // 原点復帰表示背景色
                dt.Columns.Add(AXSTS_COL_HOME_BACKGROUND, typeof(Brush));
                // DEC表示
                dt.Columns.Add(AXSTS_COL_DEC, typeof(string));
                // DEC表示背景色
                dt.Columns.Add(AXSTS_COL_DEC_BACKGROUND, typeof(Brush));
            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
            return dt;
        }

        /// <summary>
        /// 軸情報を画面に表示できるように整形します。
        /// </summary>
        /// <param name="in_dtAxisStatu">整形前の軸情報</param>
        /// <returns>整形後の軸情報</returns>
        private DataTable FormalizeAxisStatus(DataTable in_dtAxisStatu) {
            // Stays null if an exception is raised before the display table is created.
            DataTable dtResult = null;
            try {
                // 軸情報が存在しない場合
                if (in_dtAxisStatu == null || in_dtAxisStatu.Rows.Count <= 0) {
                    return null;
                }

                // プロジェクトが開かれていない場合
                if (CData.GetInstance().ProjectData == null) {
                    return null;
                }

                // 軸情報に存在するステーションNoに合致するユニット定義からユニット名を取得する
                // Dictionaryのキーはステーション番号、値はユニット名が格納されます。
                Dictionary<int, string> dicAxisName = new Dictionary<int, string>();
                // Builds a map from StationNo to UnitName for servo units only; other unit types
                // are ignored. Two servo units with the same StationNo make Dictionary.Add throw
                // ArgumentException, which is passed to CMAException.
                foreach (CUnitDefBase unit in this.ChartDef.UnitDefList) {
                    if (unit is CServoUnitDef) {
                        dicAxisName.Add(((CServoUnitDef)unit).StationNo, unit.UnitName);
                    }
                }

                // 画面用軸情報テーブルを作成
                dtResult = this.NewAxisStatusDataTable();

                // 軸情報を画面用に整形する
                foreach (DataRow row in in_dtAxisStatu.Rows) {
                    // The column value is unboxed as uint and then converted to int, so the column
                    // must actually hold a uint; any other boxed type throws InvalidCastException.
                    int stationNo = (int)(uint)row["StationNo"];
                    // Source rows whose station has no matching servo unit are skipped, so the
                    // display has at most one row per source row, in source order.
                    if (!dicAxisName.Keys.Contains(stationNo)) {
                        continue;
                    }
                    AddAxisStatusRow(dtResult, dicAxisName[stationNo], row);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
            return dtResult;
        }

        /// <summary>
        /// 軸情報に行を追加します。
        /// </summary>
        /// <param name="io_dtAxisStatu">[I,O]行を追加する軸情報</param>
        /// <param name="in_strAxisName">[I] 画面表示軸名</param>
        /// <param name="in_dtSrcRow">変換元の軸情報</param>
        private void AddAxisStatusRow(DataTable io_dtAxisStatu, string in_strAxisName, DataRow in_dtSrcRow) {
            try {
                // NewRow gives a row with the display table's schema; it becomes part of the table
                // only at Rows.Add at the end, so an exception part-way leaves the table
                // unchanged.
                DataRow row = io_dtAxisStatu.NewRow();

                // ベース背景色
                row[AXSTS_COL_NORMAL_BACKGROUND] = GrayBrush;
                // 軸名
                row[AXSTS_COL_AXISNAME] = in_strAxisName;
                // サーボモデル名
                row[AXSTS_COL_SERVOMODEL] = in_dtSrcRow["Form"];
                // 現在位置
                row[AXSTS_COL_FB_POSITION] = CCommon.DecimalToString((decimal)in_dtSrcRow["Position"], 3);
                // 現在速度
                row[AXSTS_COL_FB_SPEED] = CCommon.DecimalToString((decimal)in_dtSrcRow["Speed"], 3);

                // Reused for each flag in turn; each flag chooses both its text and its
                // background, so the pair always agrees.
                bool isOn;

                // サーボオン表示
                isOn = (bool)in_dtSrcRow["IsSVON"];
                // Servo-on shows localized ON or OFF text, on a light green or dark gray
                // background.
                row[AXSTS_COL_SVON] = isOn ? YeResource.GetString("IAXIS_DATA_ON")
                                         : YeResource.GetString("IAXIS_DATA_OFF");
                // サーボオン表示背景色
                row[AXSTS_COL_SVON_BACKGROUND] = isOn ? LightGreenBrush
                                                    : DarkGrayBrush;

                // アラーム表示
                isOn = (bool)in_dtSrcRow["IsAlarm"];
                // Unlike the other flags, alarm and warning show an empty string when off rather
                // than an OFF text, and turn light red when on.
                row[AXSTS_COL_ALARM] = isOn ? YeResource.GetString("IAXIS_DATA_ALARM")
                                          : "";
                // アラーム表示背景色
                row[AXSTS_COL_ALARM_BACKGROUND] = isOn ? LightRedBrush
                                                     : DarkGrayBrush;

                // ワーニング表示
                isOn = (bool)in_dtSrcRow["IsWarning"];
                row[AXSTS_COL_WARNING] = isOn ? YeResource.GetString("IAXIS_DATA_WARNING")
                                            : "";
                // ワーニング表示背景色
                row[AXSTS_COL_WARNING_BACKGROUND] = isOn ? LightRedBrush
                                                       : DarkGrayBrush;

                // 位置決め完了表示
                isOn = (bool)in_dtSrcRow["IsCOIN"];
                // Positioning-complete uses the same ON or OFF text and green or dark gray colours
                // as servo-on.
                row[AXSTS_COL_COIN] = isOn ? YeResource.GetString("IAXIS_DATA_ON")
                                         : YeResource.GetString("IAXIS_DATA_OFF");
                // 位置決め完了表示背景色
                row[AXSTS_COL_COIN_BACKGROUND] = isOn ? LightGreenBrush
                                                    : DarkGrayBrush;

                // P.OT表示
                isOn = (bool)in_dtSrcRow["IsPOT"];
                // Both overtravel flags use light yellow when on, which sets them apart from the
                // green ON states.
                row[AXSTS_COL_P_OT] = isOn ? YeResource.GetString("IAXIS_DATA_ON")
                                         : YeResource.GetString("IAXIS_DATA_OFF");
                // P.OT表示背景色
                row[AXSTS_COL_P_OT_BACKGROUND] = isOn ? LightYellowBrush
                                                    : DarkGrayBrush;

                // N.OT表示
                isOn = (bool)in_dtSrcRow["IsNOT"];
                row[AXSTS_COL_N_OT] = isOn ? YeResource.GetString("IAXIS_DATA_ON")
                                         : YeResource.GetString("IAXIS_DATA_OFF");
                // N.OT表示背景色
                row[AXSTS_COL_N_OT_BACKGROUND] = isOn ? LightYellowBrush
                                                    : DarkGrayBrush;

                // 原点復帰表示
                isOn = (bool)in_dtSrcRow["IsHOME"];
                // Home uses the separate complete or incomplete texts rather than ON or OFF, still
                // coloured light green or dark gray.
                row[AXSTS_COL_HOME] = isOn ? YeResource.GetString("IAXIS_DATA_CMP")
                                           : YeResource.GetString("IAXIS_DATA_UNCMP");

                // 原点復帰表示背景色
                row[AXSTS_COL_HOME_BACKGROUND] = isOn ? LightGreenBrush
                                                      : DarkGrayBrush;
                // DEC表示
                isOn = (bool)in_dtSrcRow["IsDEC"];
                // DEC follows the same ON or OFF text and colours as servo-on.
                row[AXSTS_COL_DEC] = isOn ? YeResource.GetString("IAXIS_DATA_ON")
                                          : YeResource.GetString("IAXIS_DATA_OFF");
                // DEC表示背景色
                row[AXSTS_COL_DEC_BACKGROUND] = isOn ? LightGreenBrush
                                                     : DarkGrayBrush;

                // The row is added only after every column has been set, so the display table
                // holds complete rows only.
                io_dtAxisStatu.Rows.Add(row);
            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Input Statusタブのモニターデータ更新要求
        /// </summary>
        private void MonitorRequest_Insts() {
            try {
                bool isUpdate = false;
                DataTable dt = null;
                DataTable dtFormal = null;
                // The table currently bound to the input grid, or null after a reset.
                DataTable dtShown = (DataTable)uiInstsTabContentControl.uiInstsGrid.DataContext;

                // モニター定義よりInput Status情報取得
                dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.InputStatus, null);

                // データを画面用に整形する
                int colnum = this.InfoAreaConfig.InputStatusColumnNum;
                // The ChartDef property raises an error if no project is open; the check inside
                // FormalizeSignalStatus comes later than this property read.
                dtFormal = FormalizeSignalStatus(dt, this.ChartDef.InputSignalBindList, colnum);

                if (dtFormal == null || dtFormal.Rows.Count <= 0) {
                    if (dtShown != null) {
                        isUpdate = true;
                    }

                } else if (dtShown == null) {
                    isUpdate = true;

                } else if (!dtShown.AsEnumerable().SequenceEqual(dtFormal.AsEnumerable(), DataRowComparer.Default)) {
                    isUpdate = true;
                }
                if (isUpdate) {
                    // 列数と列幅を更新
                    uiInstsTabContentControl.SetMonitorData(dtFormal, colnum);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Output Statusタブのモニターデータ更新要求
        /// </summary>
        private void MonitorRequest_Outsts() {
            try {
                bool isUpdate = false;
                DataTable dt = null;
                DataTable dtFormal = null;
                // Same flow as the input tab, using the output column count and the project's
                // output signal list.
                DataTable dtShown = (DataTable)uiOutstsTabContentControl.uiOutstsGrid.DataContext;

                // モニター定義よりOutput Status情報取得
                dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.OutputStatus, null);

                // データを画面用に整形する
                int colnum = this.InfoAreaConfig.OutputStatusColumnNum;
                // A change to OutputStatusColumnNum changes the table's shape, which makes the row
                // comparison below fail and forces a rebind.
                dtFormal = FormalizeSignalStatus(dt, this.ChartDef.OutputSignalBindList, colnum);

                if (dtFormal == null || dtFormal.Rows.Count <= 0) {
                    if (dtShown != null) {
                        isUpdate = true;
                    }

                } else if (dtShown == null) {
                    isUpdate = true;

                } else if (!dtShown.AsEnumerable().SequenceEqual(dtFormal.AsEnumerable(), DataRowComparer.Default)) {
                    isUpdate = true;
                }
                if (isUpdate) {
                    // 列数と列幅を更新
                    uiOutstsTabContentControl.SetMonitorData(dtFormal, colnum);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 信号情報テーブル作成します。
        /// </summary>
        /// <returns>信号情報テーブル</returns>
        private DataTable NewSignalStatusDataTable(int in_nColNum) {
            // Three columns per display column: with in_nColNum 4 the table has 12 columns,
            // NAME_1, VALUE_1 and BACKGROUND_1 through BACKGROUND_4. A count of zero or less adds
            // no columns.
            DataTable dtSignalStatus = new DataTable();
            try {
                for (int i = 0; i < in_nColNum; i++) {
                    // 信号名
                    dtSignalStatus.Columns.Add(string.Format(INOUTSTS_COL_NAME_FORMAT, i + 1), typeof(string));
                    // 値
                    dtSignalStatus.Columns.Add(string.Format(INOUTSTS_COL_VALUE_FORMAT, i + 1), typeof(string));
                    // 値背景色
                    dtSignalStatus.Columns.Add(string.Format(INOUTSTS_COL_BACKGROUND_FORMAT, i + 1), typeof(Brush));
                }
            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
            return dtSignalStatus;
        }

        /// <summary>
        /// 信号情報を画面に表示できるように整形します。
        /// </summary>
        /// <param name="in_dtSignalStatus">整形前の信号情報</param>
        /// <param name="in_SignalList">コンフィグの信号情報</param>
        /// <param name="in_nColNum">画面表示列数</param>
        /// <returns>整形後の信号情報</returns>
        private DataTable FormalizeSignalStatus(DataTable in_dtSignalStatus, List<CBindInfo> in_SignalList, int in_nColNum) {
            // Stays null if an exception is raised before the table is built.
            DataTable dtResult = null;
            try {
                // 信号情報が存在しない場合
                if (in_dtSignalStatus == null || in_dtSignalStatus.Rows.Count <= 0) {
                    return null;
                }

                // プロジェクトが開かれていない場合
                if (CData.GetInstance().ProjectData == null) {
                    return null;
                }

                // 画面用信号情報テーブルを作成
                dtResult = this.NewSignalStatusDataTable(in_nColNum);

                // 行数算出
                int rownum = (in_SignalList.Count - (in_SignalList.Count % in_nColNum)) / in_nColNum;
                if (in_SignalList.Count % in_nColNum > 0) {
                    rownum++;
                }

                // 行単位で作る
                for (int row = 0; row < rownum; row++) {
                    DataRow dtRow = dtResult.NewRow();
                    // 列処理
                    for (int col = 0; col < in_nColNum; col++) {
                        // コンフィグ表示対象の信号
                        string strSignal = "";
                        // monサーバから返ってきたBitIO表
                        bool? isOn = null;

                        // 添え字
                        int iConfigIndex = row * in_nColNum + col;
                        // 信号名（表示名）
                        string strSignalDisp = null;
                        // 背景色
                        Brush brush = null;

                        // コンフィグ表示対象の信号が取得できたら変数に設定
                        if (in_SignalList.Count > iConfigIndex) {
                            CBindInfo bindInfo = in_SignalList[iConfigIndex];

                            // 表示名は他言語化している表示名
                            if (bindInfo.SignalType == SignalTypes.System) {
                                // 軸の場合
                                if (!bindInfo.SignalSubId.Equals("")) {
                                    strSignal = CCommon.GetDisplayStringBySystemSignal(bindInfo.SignalId, int.Parse(bindInfo.SignalSubId));
                                } else {
                                    strSignal = CCommon.GetDisplayStringBySystemSignal(bindInfo.SignalId, 0);
                                }
                            } else {
                                strSignal = bindInfo.SignalId;
                            }
                        }
                        // monサーバから返ってきたBitIO表真偽が取得できたら変数に設定
                        if (in_dtSignalStatus.Rows.Count > iConfigIndex) {
                            // The Value column is unboxed as ushort; any nonzero value counts as
                            // ON and 0 as OFF. Positions beyond the monitor rows leave isOn null.
                            isOn = ((ushort)in_dtSignalStatus.Rows[iConfigIndex]["Value"] == 0 ? false : true);
                        }
                        // 信号名が空欄なら「表示名＝空欄」
                        if (strSignal == ""
                         || !isOn.HasValue) {
                            strSignalDisp = "";
                            brush = null;
                        } else {
                            // 信号ONの場合 ON、LightGreenBrush、信号OFFの場合 OFF、null、で表示する。
                            strSignalDisp = !isOn.Value ? YeResource.GetString("SIGNAL_DATA_OFF")
                                                        : YeResource.GetString("SIGNAL_DATA_ON");
                            // OFF keeps a null background and only ON gets light green, unlike the
                            // axis table where OFF is dark gray.
                            brush = !isOn.Value ? null
                                                : LightGreenBrush;
                        }
                        // All three columns of the cell are written, so every row has a value in
                        // every column, blank for cells past the end of the list.
                        dtRow[string.Format(INOUTSTS_COL_NAME_FORMAT, col + 1)] = strSignal;
                        dtRow[string.Format(INOUTSTS_COL_VALUE_FORMAT, col + 1)] = strSignalDisp;
                        dtRow[string.Format(INOUTSTS_COL_BACKGROUND_FORMAT, col + 1)] = brush;
                    }
                    dtResult.Rows.Add(dtRow);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
            return dtResult;
        }

        /// <summary>
        /// EtherCAT Statusタブのモニターデータ更新要求
        /// </summary>
        private void MonitorRequest_Cmsts() {
            try {
                bool isUpdate = false;
                DataTable dt = null;
                // The diagnostics table is bound exactly as fetched, with no reshaping and no
                // added columns.
                DataTable dtShown = (DataTable)uiCmstsTabContentControl.uiCmstsGrid.DataContext;

                // モニター定義よりEthernet Diag情報取得
                dt = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.EthernetDiag, null);

                // Same decision as the other monitor tabs: clear when nothing was fetched, bind
                // when nothing is shown, and otherwise rebind only when the rows differ.
                if (dt == null || dt.Rows.Count <= 0) {
                    if (dtShown != null) {
                        isUpdate = true;
                    }

                } else if (dtShown == null) {
                    isUpdate = true;

                } else if (!dtShown.AsEnumerable().SequenceEqual(dt.AsEnumerable(), DataRowComparer.Default)) {
                    isUpdate = true;
                }
                if (isUpdate) {
                    // テーブルを設定
                    uiCmstsTabContentControl.uiCmstsGrid.DataContext = dt;
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タブ選択変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiInfoTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // One selection change can both select one tab and deselect another, so each tab is
            // checked in both AddedItems and RemovedItems: the newly selected tab's monitor id is
            // registered with true and the previous tab's with false, keeping only the visible
            // monitor tab registered. The error tab has no id here, and selection events raised by
            // items other than these tabs match none of the checks.
            try {
                // 選択された場合は、モニター定義切替
                if (e.AddedItems.IndexOf(uiAlarmTab) >= 0) {
                    // アラーム・ワーニングタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AlarmWarning, true);
                }

                // 選択解除された場合
                if (e.RemovedItems.IndexOf(uiAlarmTab) >= 0) {
                    // アラーム・ワーニングタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AlarmWarning, false);
                }

                // 選択された場合は、モニター定義切替
                if (e.AddedItems.IndexOf(uiAxstsTab) >= 0) {
                    // Axis Statusタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AxisStatus, true);
                }
                // 選択解除された場合
                if (e.RemovedItems.IndexOf(uiAxstsTab) >= 0) {
                    // Axis Statusタブ    
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.AxisStatus, false);
                }

                // 選択された場合は、モニター定義切替
                if (e.AddedItems.IndexOf(uiInstsTab) >= 0) {
                    // Input Statusタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.InputStatus, true);
                }
                // 選択解除された場合
                if (e.RemovedItems.IndexOf(uiInstsTab) >= 0) {
                    // Input Statusタブ    
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.InputStatus, false);
                }

                // 選択された場合は、モニター定義切替
                if (e.AddedItems.IndexOf(uiOutstsTab) >= 0) {
                    // Output Statusタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.OutputStatus, true);
                }
                // 選択解除された場合
                if (e.RemovedItems.IndexOf(uiOutstsTab) >= 0) {
                    // Output Statusタブ    
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.OutputStatus, false);
                }

                // 選択された場合は、モニター定義切替
                if (e.AddedItems.IndexOf(uiCmstsTab) >= 0) {
                    // EtherCAT Statusタブ
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.EthernetDiag, true);
                }
                // 選択解除された場合
                if (e.RemovedItems.IndexOf(uiCmstsTab) >= 0) {
                    // EtherCAT Statusタブ    
                    CFunctionManager.GetInstance().RegistGetMonitorData(GetMonitorIds.EthernetDiag, false);
                }

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }
        }

    }
}
