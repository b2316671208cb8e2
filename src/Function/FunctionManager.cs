/*
 * Central singleton behind the application's functions. It keeps a bit-flag status word announced
 * through StatusChanged, loads and saves the per-user settings XML, and builds master-data
 * DataTables that CMA100 fills through the public *_RegistDetail callbacks. It also opens,
 * compares and saves project files, and drives connect, verify, transfer and disconnect through
 * CMAProvider. Model-dependent calls go to CMA100 only when ModelId is "MD_MA100" and raise a
 * system-fail exception otherwise; most online calls skip their work when not connected. A
 * successful connection starts a 100 ms link poller and a monitor thread on a cycle of about 400
 * ms; both stop on _FinishCheckOnline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using Microsoft.Win32;

using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Function.Model;
using MAWorks.Resources;
using MAWorksProvider;

using MAWorks.Data;
using MAWorks.Presentation;
using MAWorks.Presentation.MainArea.Dialogs;
using MAWorks.Presentation.PropertySetting;

namespace MAWorks.Function
{
    /// <summary>
    ///     アプリケーションの機能管理
    /// </summary>
    public sealed class CFunctionManager : DispatcherObject
    {
        #region デリゲートの宣言

        /// <summary>
        ///     状態変更
        /// </summary>
        /// <param name="in_Sender"></param>
        /// <param name="in_oldValue"></param>
        public delegate void StatusChangedEventHandler(Object in_Sender, Int32 in_oldValue);

        /// <summary>
        ///     チェック結果
        /// </summary>
        /// <param name="in_Sender"></param>
        /// <param name="in_Value"></param>
        public delegate void CheckResultEventHandler(Object in_Sender, DataTable in_Value);

        /// <summary>
        ///     現在値
        /// </summary>
        /// <param name="TimeLine"></param>
        /// <param name="TimeReal"></param>
        public delegate void CurrentValueEventHandler(Decimal TimeLine, Decimal TimeReal);

        /// <summary>
        ///     モニタ要求イベント
        /// </summary>
        public delegate void MonitorRequestEventHandler();
        #endregion

        #region イベント

        /// <summary>
        ///     状態変更
        ///     f:{ void StatusChangedEventHandler( Object in_Sender, int in_oldValue ) }
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        ///     チェック結果
        ///     f:{ void CheckResultEventHandler( Object in_Sender, DataTable in_Value ) }
        /// </summary>
        public event CheckResultEventHandler CheckResult;

        /// <summary>
        ///     現在値
        ///     f:{ void CurrentValueEventHandler(decimal TimeLine, decimal TimeReal) }
        /// </summary>
        public event CurrentValueEventHandler CurrentValue;

        /// <summary>
        ///     モニタ要求イベント
        ///     f{ void MonitorRequestEventHandler() }
        /// </summary>
        public event MonitorRequestEventHandler MonitorRequest;
        #endregion

        #region 定数・静的メンバ
        /// <summary>
        /// Pause between two link checks in CheckOnlineProc. A lost link is noticed within roughly
        /// this time plus the duration of one IsConnectedMA call, and the same value sets how often
        /// CurrentValue listeners receive fresh timeline values.
        /// </summary>
        private const int CONST_WAIT_100MSEC = 100;
        /// <summary>
        /// Target length of one monitor cycle in RequestMonitorProc. The thread sleeps this value
        /// minus the time the previous fetch and UI dispatch took. The same value is loaded after a
        /// stop request, so that the following sleeps drop to the 10 ms floor.
        /// </summary>
        private const int CONST_WAIT_400MSEC = 400;

        /// <summary>
        ///     操作可能な状態定数定義: データ関連除く
        /// </summary>
        private const StatusValue ALL_STATUS_NON_MODE = ( StatusValue ) ( 0x00FE1BC0 );

        /// <summary>
        ///     接続処理終了時に解除する状態定数定義
        /// </summary>
        private const StatusValue CONNECT_END_STATUS = ( StatusValue ) ( 0x004001C0 );

        /// <summary>
        ///     生成済みインスタンスの参照（シングルトン）
        /// </summary>
        private static CFunctionManager _instance = new CFunctionManager( );

        /// <summary>
        ///     PENDING実施メッセージ
        /// </summary>
        /// <param name="mes"></param>
        public static void PENDING( String mes = "" )
        {
            // The fixed text is always shown; a non-empty mes is put on a second line beneath it,
            // and an empty mes shows only the fixed text.
            MessageBox.Show( ( 0 < mes.Length ? "Comming Soon...\n" + mes : "Comming Soon..." ), "PENDING!!",
                             MessageBoxButton.OK, MessageBoxImage.Asterisk );
        }

        /// <summary>
        ///     MA100 アプリケーション情報xml 使用定数
        /// </summary>
        private class CONST_APK
        {
            /// <summary>
            /// Element names of the application settings XML. ReadAppInfo_Expand2Data matches
            /// incoming elements against these strings and SaveApplicationInfo writes them, so
            /// changing one string changes the file format, and files written before such a change
            /// lose that setting on the next load. ROOT must equal the document's root name or
            /// nothing at all is read.
            /// </summary>
            public const String ROOT = "MAWorksApplicationRoot";
            public const String APPCONFIG = "ApplicationConfig";
            public const String EDITMODE = "EditMode";
            /// <summary>
            /// The check cycle is not stored as text of this element but in a child element named
            /// by MONCYCLE_VALUE, so both names are needed to read and to write it.
            /// </summary>
            public const String MONCYCLE = "MASideCheckCycle";
            public const String MONCYCLE_VALUE = "Value";
            /// <summary>
            /// The next names map one-to-one onto Config properties: two flags parsed with
            /// bool.Parse, two folder paths and the MAC of the adapter last used to connect, stored
            /// as plain text.
            /// </summary>
            public const String ISANNSTOP = "IsAnnounceStop";
            public const String ISSHOWBCT = "IsShowBeforCycleTime";
            public const String PRJREFPATH = "ProjectRefDirectory";
            public const String EXTREFPATH = "ExportRefDirectory";
            public const String PREUSENETADP = "PreUseNetworkAdapter";
            public const String ISANNCHGNETW = "IsAnnounceChangeNetwork";
            /// <summary>
            /// This element may occur several times under ApplicationConfig, one per adapter whose
            /// settings were changed; each holds the MAC through DF children listed below.
            /// </summary>
            public const String BKNETADPTER = "BackupNetworkAdpterInfo";
            public const String MAC = "Mac";
            public const String ISDHCP = "IsDHCP";
            public const String IP = "IPAddress";
            public const String SB = "Subnetmask";
            public const String DF = "Defaultgateway";

            /// <summary>
            /// Window geometry section. HEIGHT, WIDTH and SEPPOS are reused under every dialog
            /// element, so the same name means a different value depending on its parent element.
            /// </summary>
            public const String WINCONFIG = "WindowConfig";
            public const String MAINWIN = "MainWindow";
            public const String HEIGHT = "Height";
            public const String WIDTH = "Width";
            public const String STATUS = "Status";
            public const String RIBBONMIN = "RibbonMinimize";
            public const String INFOAREA = "InfoArea";
            public const String INCOLNUM = "InputStatusColumnNum";
            public const String OTCOLNUM = "OutputStatusColumnNum";
            /// <summary>
            /// One element per dialog whose size and splitter position are remembered; each maps
            /// onto its own config object in CData's WindowConfig.
            /// </summary>
            public const String CFGDLG = "ConfigDialog";
            public const String SEPPOS = "SeparatePos";
            public const String SRVDLG = "ServoUnitDefDialog";
            public const String INPDLG = "InputUnitDefDialog";
            public const String OUTDLG = "OutputUnitDefDialog";
            public const String CNNDLG = "ConnectionSettingDialog";
            public const String PLCDLG = "PLCConnectionSettingDialog";
        }
        #endregion

        #region 非同期処理用メンバ
        /// <summary>
        /// Lock taken by RegisterRead, RegisterWrite and DisConnect. A disconnect therefore waits
        /// for a register access already running on another thread, and register calls from
        /// background threads never interleave. Monitor locks are re-entrant, so the thread holding
        /// it can take it again without blocking.
        /// </summary>
        private readonly Object _RegisterRW = new Object( );              // 同期の為に使用するインスタンス

        /// <summary>
        /// Model name and firmware version reported by the controller. They are filled at the end
        /// of a successful _Connect, and GetCmPlatForm_MAVersioninfo shows them only while the
        /// Online bit is set.
        /// </summary>
        private String _MAModelName = "";                                   // Model名
        private String _MAModelVersion = "";                                // Version
        #endregion

        #region 接続設定
        /// <summary>
        /// Settings of the connection being attempted. Connect creates a fresh instance, fills it
        /// from the dialog or a history entry, lets _Connect read it inside the progress dialog,
        /// and sets it back to null in its finally block.
        /// </summary>
        private ConnectSetDlg.CSettingInfo _ConnectInfo;                    // 接続設定情報
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CFunctionManager( )
        {
            // Default model id so that master-data queries made before any project is opened still
            // reach CMA100; OpenProjectFile replaces it with the model attribute of the opened
            // file.
            _ModelId = "MD_MA100";
        }
        #endregion

        #region パブリック
        /// <summary>
        /// FunctionManagerインスタンス取得
        /// </summary>
        /// <returns></returns>
        public static CFunctionManager GetInstance( )
        {
            // The static field initializer already creates the instance when the class is first
            // used, so the null check only matters if the field were cleared; any constructor
            // exception is handed to CMAException.ThrowException.
            try
            {
                if (_instance == null) _instance = new CFunctionManager( );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return _instance;
        }

        private void Config_EditModeChanged( EditModes in_EditMode )
        {
            try
            {
                // Mirrors the edit mode into the Professional status bit: Standard clears it and
                // Professional sets it. Any other value leaves the status word unchanged.
                // ReadAppInfo_Expand2Data subscribes this handler before it assigns EditMode, so
                // loading the settings already sets the bit.
                switch (in_EditMode)
                {
                    case EditModes.Standard:
                        SetStatus(StatusValue.Professional, false);
                        break;
                    case EditModes.Professional:
                        SetStatus(StatusValue.Professional, true);
                        break;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region プロパティ

        #region モデルID
        /// <summary>
        /// Selects the branch in every model-dependent method. Only "MD_MA100" is handled; with any
        /// other value those methods raise SYSTEM_FAIL_NOTSUPT_MODEL, and the master-data lookups
        /// that test ModelId return null.
        /// </summary>
        private String _ModelId;
        /// <summary>
        ///     モデルID
        /// </summary>
        public String ModelId
        {
            get { return _ModelId; }
        }
        #endregion

        #region プロジェクトファイル バージョン
        /// <summary>
        /// Holds the version attribute read by OpenProjectFile, or the application version after
        /// SaveProjectFile succeeds.
        /// </summary>
        private String _ProjectVersion;
        /// <summary>
        ///     プロジェクトファイルのバージョン
        /// </summary>
        public String ProjectVersion
        {
            get { return _ProjectVersion; }
        }
        #endregion

        #region プロジェクトファイル パス
        /// <summary>
        /// Path of the open project. low_IsModifyProject compares the file at this path,
        /// SaveProjectFile writes from it and IsSaveProject saves to it, so setting it from outside
        /// changes what those methods read and write.
        /// </summary>
        private String _ProjectFilePath;
        /// <summary>
        ///     プロジェクトファイルのパス
        /// </summary>
        public String ProjectFilePath
        {
            get { return _ProjectFilePath; }
            set { _ProjectFilePath = value; }
        }
        #endregion

        #region 状態
        /// <summary>
        /// Bit set of StatusValue flags. Change it only through SetStatus so that the write happens
        /// on the Dispatcher thread and StatusChanged fires there.
        /// </summary>
        private Int32 _Status;
        /// <summary>
        ///     状態
        /// </summary>
        public Int32 Status
        {
            get { return _Status; }
            private set
            {
                // The old word is kept so listeners receive it as in_oldValue; they read the new
                // word from Status.
                var oldValue = _Status;
                _Status = value;

                // Every assignment blocks the writing thread for 50 ms before listeners run, even
                // when the value is unchanged. A run of five SetStatus calls in a row therefore
                // costs at least 250 ms on the Dispatcher thread.
                Thread.Sleep(50);

                // StatusChanged fires only when at least one bit differs. Example: with Status at
                // 0x41, assigning 0x41 raises nothing, while assigning 0x40 raises the event with
                // in_oldValue 0x41.
                if ((oldValue != value) && (StatusChanged != null))
                    StatusChanged( this, oldValue );
            }
        }
        #endregion

        #region オンラインかどうか判定スレッド関連
        /// <summary>
        /// Set by other code to pause monitor fetching without ending the thread.
        /// RequestMonitorProc resets it to false each time it starts, so a pause does not survive a
        /// reconnect.
        /// </summary>
        public volatile Boolean StopMonitorThread = false;
        /// <summary>
        /// Thread running CheckOnlineProc; replaced on every RunOnlineCheckThread and cleared by
        /// StopOnlineCheckThread.
        /// </summary>
        private Thread checkOnlineThread = null;
        /// <summary>
        /// Thread running RequestMonitorProc; handled in pairs with checkOnlineThread.
        /// </summary>
        private Thread requestMonitorThread = null;
        /// <summary>
        /// Stop flag shared by both background loops, volatile so that a write from another thread
        /// is seen at the next loop test. DisConnect and StopOnlineCheckThread set it;
        /// RunOnlineCheckThread clears it before starting threads.
        /// </summary>
        private volatile Boolean _FinishCheckOnline = false;
        /// <summary>
        ///     オンラインかどうかの判定スレッド呼び出し
        /// </summary>
        public void RunOnlineCheckThread( )
        {
            try
            {
                // Restart case: the running pair is stopped and joined first so that two pollers
                // never run together. The flag must be cleared again afterwards, or the new
                // threads would see it set and exit at once.
                if (checkOnlineThread != null)
                {   // スレッドが動いていたら止める
                    StopOnlineCheckThread( );
                    checkOnlineThread = null;
                    requestMonitorThread = null;
                }

                // 通信確認スレッド開始
                _FinishCheckOnline = false;
                // The link checker starts first. Both threads are ordinary foreground threads
                // whose static procs reach this instance through GetInstance.
                checkOnlineThread = new Thread( new ThreadStart( CheckOnlineProc ) );
                checkOnlineThread.Start( );

                //モニター要求スレッド開始
                requestMonitorThread = new Thread( new ThreadStart( RequestMonitorProc ) );
                // The monitor thread uses the same _FinishCheckOnline flag, so one write stops
                // both.
                requestMonitorThread.Start( );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        ///     オンラインかどうかの判定スレッド終了要求
        /// </summary>
        public void StopOnlineCheckThread( )
        {
            try
            {
                // Setting the flag first lets both loops finish their current pass and leave. Each
                // thread then gets up to 3 s to end, 6 s in total, and a thread still running
                // after its wait is aborted.
                _FinishCheckOnline = true;
                if (requestMonitorThread != null
                    && !(requestMonitorThread.Join( 3000 )))
                {
                    requestMonitorThread.Abort( );
                }
                // Fields are cleared even after an abort, so a later RunOnlineCheckThread always
                // creates a new pair.
                requestMonitorThread = null;

                if (checkOnlineThread != null
                    && !checkOnlineThread.Join(3000))
                {
                    checkOnlineThread.Abort();
                }
                checkOnlineThread = null;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        ///     オンラインかどうかの判定スレッド処理
        /// </summary>
        public static void CheckOnlineProc( )
        {
            try
            {
                // Raw mask of status bits cleared when the loop ends normally; it is not a named
                // StatusValue.
                StatusValue mask = ( StatusValue ) ( 0x00FE0000 );

                // Each pass waits 100 ms and then asks the controller through IsConnectedMA, which
                // also posts the current timeline values to CurrentValue listeners.
                while (!GetInstance( )._FinishCheckOnline)
                {
                    Thread.Sleep(CONST_WAIT_100MSEC);

                    MAWErrorCode ret = GetInstance( ).IsConnectedMA( );
                    if (ret != MAWErrorCode.OK)
                    {
                        // 処理が完了してから、 is connected取得でNGだった場合
                        if (GetInstance( )._FinishCheckOnline
                            || ret == MAWErrorCode.ERR_NOT_CONNECTED)
                        {
                            // 外部から処理完了の通知がされていたら呼び出し元で処理する
                            break;
                        }
                        else
                        {
                            // DisConnect marshals to the Dispatcher thread and sets
                            // _FinishCheckOnline, which also ends the monitor thread.
                            GetInstance( ).DisConnect( false );
                            GetInstance( ).showMessageBox( YeResource.GetString( "MESSAGE_STOP_CONNECT" ), 
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            GetInstance( ).SetStatus( ( StatusValue.BreakWire ), true );
                            break;
                        }
                    }
                }

                // Reached after a break or once the flag is set. Exceptions are swallowed,
                // including the abort raised by StopOnlineCheckThread; in that case this clearing
                // step does not run.
                GetInstance( ).SetStatus( mask, false );
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///    モニタリングスレッドの処理
        /// </summary>
        public static void RequestMonitorProc( )
        {
            // Time the previous cycle spent fetching and dispatching; the next sleep fills the
            // rest of a 400 ms period.
            Decimal preWaitTimeMs = 0;
            Decimal WaitTimeMs = 0;

            try
            {
                // 初期化
                GetInstance().StopMonitorThread = false;

                while (!GetInstance( )._FinishCheckOnline)
                {
                    // タイマ取得
                    Stopwatch sw = new Stopwatch();
                    sw.Start();

                    // Sleep rule: 400 minus the last cost, with a floor of 10 ms. Examples: a last
                    // cost of 150 ms gives a 250 ms sleep, 0 on the first pass gives 400 ms, and
                    // 520 ms gives 10 ms because the subtraction is used only below 400.
                    WaitTimeMs = 10;
                    if (preWaitTimeMs < CONST_WAIT_400MSEC)
                    {
                        WaitTimeMs = CONST_WAIT_400MSEC - preWaitTimeMs;
                    }
                    Thread.Sleep((Int32)WaitTimeMs);

                    // スレッド処理要求キャンセルのチェック
                    if ((GetInstance().MonitorRequest != null) && (!GetInstance()._FinishCheckOnline))
                    {
                        // Pause request: with preWaitTimeMs at 400, every following sleep is 10
                        // ms, so the thread checks the flag about every 10 ms until the pause is
                        // lifted.
                        if (GetInstance().StopMonitorThread)
                        {   // 停止要求

                            // ウェイトをMAX値に
                            preWaitTimeMs = CONST_WAIT_400MSEC;
                            continue;
                        }

                        // 起動要求
                        Stopwatch sw2 = new Stopwatch();
                        sw2.Start();

                        // Fetches all registered monitor values through CMA100. Listeners are
                        // called and the timing updated only on OK; after a failed fetch the
                        // previous cost is reused for the next sleep.
                        MAWErrorCode ret = GetInstance().GetMonitorDataAll();
                        if (ret == MAWErrorCode.OK)
                        {
                            sw2.Stop();

                            Stopwatch analyzeStopwatch = new Stopwatch();
                            analyzeStopwatch.Start();

                            // Invoke is synchronous, so this thread waits until the MonitorRequest
                            // handlers finish on the UI thread. Their run time counts toward the
                            // cycle and shortens the next sleep.
                            GetInstance().Dispatcher.Invoke(GetInstance().MonitorRequest);

                            analyzeStopwatch.Stop();

                            sw.Stop();

                            // 取得時間が400ｍ秒経つまでスリープする
                            preWaitTimeMs = sw2.ElapsedMilliseconds + analyzeStopwatch.ElapsedMilliseconds;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion

        #region 状態設定
        /// <summary>
        ///     状態設定
        /// </summary>
        /// <param name="in_status"></param>
        public void SetStatus( Int32 in_status )
        {
            // CheckAccess is true only on the Dispatcher thread that owns this object. Other
            // threads re-enter this method through a synchronous Dispatcher.Invoke, so the status
            // is always written on that thread and the caller waits, including the 50 ms pause in
            // the setter.
            if (CheckAccess( ))
            {
                Status = in_status;
            }
            else
            {
                Action<Int32> action = SetStatus;
                Dispatcher.Invoke(action, in_status);
            }
        }

        /// <summary>
        ///     状態設定
        /// </summary>
        /// <param name="in_statusval">   状態値 </param>
        /// <param name="in_value">       設定値（ true:有効 or false:無効 ）   </param>
        public void SetStatus( StatusValue in_statusval, Boolean in_value )
        {
            // Read-modify-write of the current word: false clears every bit of in_statusval and
            // true sets them all. Example: clearing 0x04 in 0x0D gives 0x09, and then setting 0x02
            // gives 0x0B. The read happens on the caller's thread before marshalling.
            Int32 new_Status = Status;

            if (!in_value)
            {
                new_Status &= ~( ( Int32 ) in_statusval );
            }
            else
            {
                new_Status |= ( ( Int32 ) in_statusval );
            }

            SetStatus( new_Status );
        }

        /// <summary>
        ///     状態取得
        /// </summary>
        /// <param name="in_statusval"></param>
        /// <returns></returns>
        public Boolean GetStatus( StatusValue in_statusval )
        {
            // True when any bit of in_statusval is set, not only when all are; a mask with two
            // bits passes if either one is set.
            Boolean ret = false;
            if (( ( Int32 ) in_statusval & Status ) != 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        ///     状態取得
        /// </summary>
        /// <param name="in_status"></param>
        /// <param name="in_statusval"></param>
        /// <returns></returns>
        public Boolean GetStatus( Int32 in_status, StatusValue in_statusval )
        {
            // Same test as the one-argument overload, but against a word the caller supplies, such
            // as the in_oldValue of StatusChanged.
            Boolean ret = false;
            if (( ( Int32 ) in_statusval & in_status ) != 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        ///    状態比較（指定した状態値が現在の状態と異なるかどうか比較）
        /// </summary>
        /// <param name="in_status">状態</param>
        /// <param name="in_statusval">確認用の状態値</param>
        /// <returns>true: 異なる  false: 同じ</returns>
        public Boolean CompareStatus( Int32 in_status, Int32 in_statusval )
        {
            Boolean ret = false;
            // Compares only the bits selected by in_statusval. Example: Status 0b1010, in_status
            // 0b0010 and mask 0b1000 compare 0b1000 with 0b0000, giving true; with mask 0b0010
            // both sides are 0b0010, giving false.
            if (( Status & in_statusval ) != ( in_status & in_statusval ))
            {
                ret = true;
            }
            return ret;
        }
        #endregion

        #region メッセージボックス表示
        /// <summary>
        ///  メッセージボックス表示 
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="button"></param>
        /// <param name="image"></param>
        /// <param name="owner">Show先のWindow。指定しない場合はMainWindow</param>
        /// <returns></returns>
        public MessageBoxResult showMessageBox(string Message, MessageBoxButton button, MessageBoxImage image, Window owner=null)
        {
            // Holds the user's choice once a box is shown.
            MessageBoxResult result = MessageBoxResult.OK;

            if (CheckAccess( ))
            {
                // Default owner is the main window's Progress window when one exists, so the box
                // appears over a running progress dialog such as the one used while connecting;
                // otherwise the main window itself is the owner.
                if (owner == null)
                {
                    MainWindow mw = Application.Current.MainWindow as MainWindow;
                    owner = mw.Progress; 
                    if (owner == null) owner = Application.Current.MainWindow;
                }

                result = MessageBox.Show(owner, Message, App.GetTitle( ), button, image);

            }
            else
            {
                // From a background thread the same method runs on the Dispatcher thread, and this
                // thread waits for the button the user pressed, so background code can act on the
                // answer.
                Func<string, MessageBoxButton, MessageBoxImage, Window, MessageBoxResult> call = showMessageBox;
                result = (MessageBoxResult)Dispatcher.Invoke(call, Message, button, image, owner);
            }

            return result;
        }
        #endregion

        #region その他のパブリック処理

        #region 解放
        /// <summary>
        ///     解放
        /// </summary>
        public void Release( )
        {
            try
            {
                // Disconnects with full clean-up of controller outputs first, then lets
                // CMAProvider release its own resources; any failure goes to
                // CMAException.ThrowException.
                DisConnect( true );

                // 内部処理解放（ cGetData など、内部で使用しているリソースを解放する ）
                CMAProvider.GetInstance( ).Release( );
            }
            catch (Exception ex)
            {
                CMAException.ThrowException( ex );
            }
        }
        #endregion

        #region バージョンチェック処理
        /// <summary>
        ///     公開用バージョンチェック処理
        /// </summary>
        /// <param name="in_ProjectVersion"></param>
        /// <returns></returns>
        public Boolean IsSupportVersion( String in_ProjectVersion )
        {
            Boolean Ret = false;

            try
            {
                String AppVersion = App.GetVersion( false );

                if (AppVersion.Length == in_ProjectVersion.Length)
                {
                    String[] appveList = AppVersion.Split( '.' );
                    String[] prjveList = in_ProjectVersion.Split( '.' );

                    if (prjveList.Length == 4 && appveList.Length == prjveList.Length)
                    {
                        if (appveList[0] == prjveList[0] && appveList[3] == prjveList[3])
                        {
                            Ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException( e );
            }

            return Ret;
        }
        #endregion

        #region コミュニケーションプラットフォーム表示情報取得
        /// <summary>
        ///     コミュニケーションプラットフォームの表示情報取得
        /// </summary>
        /// <param name="out_CmPlatFormTitle"></param>
        /// <param name="out_CmPlatFormVersion"></param>
        /// <param name="out_MAModelName"></param>
        /// <param name="out_MAModelVersion"></param>
        public void GetCmPlatForm_MAVersioninfo( ref String out_CmPlatFormTitle
                                                 , ref String out_CmPlatFormVersion
                                                 , ref String out_MAModelName
                                                 , ref String out_MAModelVersion )
        {
            // All four outputs are reset first, so that a caller never keeps values from an
            // earlier call when a later step throws.
            try
            {
                // 初期化
                out_CmPlatFormVersion = "";

                out_MAModelName = "";
                out_MAModelVersion = "";


                // 情報取得
                out_CmPlatFormTitle = "------";

                // These defaults stay in place when the platform's registry key is missing, and
                // each registry value falls back to its default when that single value is absent.
                out_CmPlatFormVersion = YeResource.GetString("CMPVERSION_FORMAT_NON");

                string key = "SOFTWARE\\IXBEZA ELECTRIC CORP.\\Integration Communication Platform";
                // The key is opened read-only and closed once both values are read.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key);
                if (regKey != null)
                {
                    out_CmPlatFormTitle = ( String ) regKey.GetValue( "AppTitle", out_CmPlatFormTitle );
                    out_CmPlatFormVersion = ( String ) regKey.GetValue( "Version#", out_CmPlatFormVersion );
                    regKey.Close( );
                }


                out_MAModelName = "------";
                out_MAModelVersion = YeResource.GetString( "MAVERSION_FORMAT_NON" );

                // プロジェクトファイルを開いている場合
                if (GetStatus( StatusValue.ProjectOpen ))
                {
                    // オンラインか
                    if (GetStatus( StatusValue.Online ))
                    {
                        // MAの情報を使用する
                        out_MAModelName = _MAModelName;
                        out_MAModelVersion = _MAModelVersion;
                    }
                    else
                    {

                        // コントローラ情報を使用する
                        DataTable dt = QueryMasterData( MasterQueryId.Controller, null );
                        if (dt != null && 0 < dt.Rows.Count)
                        {
                            out_MAModelName = dt.Rows[0]["Display"] as String;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

        }
        #endregion

        #region フォルダパス取得
        /// <summary>
        ///     マスターデータフォルダPath取得
        /// </summary>
        /// <returns></returns>
        public String GetMasterDataPath( )
        {
            String Path = "";

            try
            {
                // Built from the folder of the running assembly plus ..\Data\, with a separator
                // inserted when needed. Example: an assembly in X\Bin gives X\Bin\..\Data\; the ..
                // segment is left in the returned string.
                Path = System.IO.Path.GetDirectoryName( Assembly.GetExecutingAssembly( ).Location );

                if ('\\' != Path[Path.Length - 1])
                {
                    Path += "\\";
                }

                Path += "..\\Data\\";
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return Path;
        }

        /// <summary>
        ///     マスターデータマニュアルフォルダPath取得
        /// </summary>
        /// <returns></returns>
        public String GetMasterDataManualPath( )
        {
            String Path = "";

            try
            {
                // Adds Manual\ under the master data path. GetMasterDataPath already ends in a
                // backslash, so the check below normally adds nothing.
                Path = GetMasterDataPath( );

                if ('\\' != Path[Path.Length - 1])
                {
                    Path += "\\";
                }

                Path += "Manual\\";
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return Path;
        }

        /// <summary>
        ///     ワーキングフォルダPath取得
        /// </summary>
        /// <returns></returns>
        public String GetWorkDataPath( )
        {
            String Path = null;

            try
            {
                // Reads the WorkData Path value under the application's key in HKLM. If the key or
                // the value is missing, the null access throws and the catch raises
                // SYSTEM_FAIL_NOTFIND_WKDATAPATH.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey( "SOFTWARE\\IXBEZA ELECTRIC CORP.\\MA-Works" );
                Path = ( String ) regKey.GetValue( "WorkData Path" );

                // Ensures a trailing separator so that file names can be appended directly, as
                // GetWorkApplicationInfoPath does.
                if ('\\' != Path[Path.Length - 1])
                {
                    Path += "\\";
                }

                regKey.Close( );

                // A configured folder that does not exist returns null instead of throwing;
                // callers must test for null.
                if (!Directory.Exists( Path ))
                {
                    Path = null;
                }
            }
            catch (Exception)
            {
                // Every failure in this method is reported as the same MA exception, with the
                // numeric code formatted into the MESSAGE_SYSTEMFAIL text.
                var strType = YeResource.GetString( "MESSAGE_SYSTEMFAIL" );
                var strMsg = String.Format( strType, ( uint ) MAWErrorCode.SYSTEM_FAIL_NOTFIND_WKDATAPATH );
                CMAException.ThrowMAException( strMsg, MAWErrorCode.SYSTEM_FAIL_NOTFIND_WKDATAPATH );
            }

            return Path;
        }
        #endregion

        #region ヘルプファイルPath取得
        /// <summary>
        ///     ヘルプファイルのパス取得
        /// </summary>
        /// <param name="in_ViewerType">ビューアの種類</param>
        /// <param name="in_strKeyword">ヘルプ上部に表示するキー(Captionのみ使用。）</param>
        /// <returns></returns>
        public String GetHelpFilePath( HelpViewerType in_ViewerType, String in_strKeyword )
        {

            // ファイルパス
            String ret = "";

            try
            {
                // The keyword becomes the file name, so null or empty raises PARAM_ERR, which the
                // catch then passes to ThrowException.
                if (in_strKeyword == null || in_strKeyword.Length <= 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // ファイルパス
                ret = GetMasterDataPath( );
                // Layout: master data path, Help\, one folder per viewer type, then keyword.html.
                // Example: CommunicationSettingDlg with the keyword Port gives
                // ...\Data\Help\ConnectSetteingDlg\Port.html; each folder string must match the
                // installed folder name letter for letter.
                ret += @"Help\";

                // ビューアの種類に合わせて対象を加える
                switch (in_ViewerType)
                {
                    case HelpViewerType.ConfigDlg:
                        ret += @"ConfigDlg\";
                        break;
                    case HelpViewerType.ServoUnitDefDlg:
                        ret += @"ServoUnitDefDlg\";
                        break;
                    case HelpViewerType.InputUnitDefDlg:
                        ret += @"InputUnitDefDlg\";
                        break;
                    case HelpViewerType.OutputUnitDefDlg:
                        ret += @"OutputUnitDefDlg\";
                        break;
                    case HelpViewerType.CommunicationSettingDlg:
                        ret += @"ConnectSetteingDlg\";
                        break;
                    case HelpViewerType.PLCConnectSettingDlg:
                        ret += @"PLCConnectSettingDlg\";
                        break;
                    case HelpViewerType.Manual:
                        ret += @"MotorManualOpe\";
                        break;
                }

                // ファイル名が決まらない場合空
                if (ret != "")
                {
                    ret += in_strKeyword + ".html";
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }
        #endregion

        #region マスターデータ問い合わせ
        /// <summary>
        ///     マスターデータ問い合わせ
        /// </summary>
        /// <param name="in_QueryId"></param>
        /// <param name="in_QueryKey"></param>
        /// <returns></returns>
        public DataTable QueryMasterData( MasterQueryId in_QueryId, List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // Dispatch by query id. Each helper defines the columns, lets the model add rows
                // and returns null instead of an empty table, so callers test for null before
                // reading Rows. An unknown id also returns null. in_QueryKey filters only the
                // Controller, IOModule, SystemSignal and ServoSignal queries; the other queries
                // ignore it.
                switch (in_QueryId)
                {
                    case MasterQueryId.SupprtController:
                        ret = QueryMasterData_SupportController( );
                        break;
                    case MasterQueryId.Controller:
                        ret = QueryMasterData_Controller( in_QueryKey );
                        break;
                    case MasterQueryId.IOModule:
                        ret = QueryMasterData_IOModule( in_QueryKey );
                        break;
                    case MasterQueryId.SystemSignal:
                        ret = QueryMasterData_SystemSignal( in_QueryKey );
                        break;
                    case MasterQueryId.ServoSignal:
                        ret = QueryMasterData_ServoSignal( in_QueryKey );
                        break;
                    case MasterQueryId.ServoUnitDefault:
                        ret = QueryMasterData_ServoUnitDefault( in_QueryKey );
                        break;
                    case MasterQueryId.ServoUnitMotorManualDefault:
                        ret = QueryMasterData_ServoUnitMotorManualDefault( in_QueryKey );
                        break;
                    case MasterQueryId.InputUnitDefault:
                        ret = QueryMasterData_InputUnitDefault( in_QueryKey );
                        break;
                    case MasterQueryId.OutputUnitDefault:
                        ret = QueryMasterData_OutputUnitDefault( in_QueryKey );
                        break;
                    default:
                        ret = null;
                        break;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     対応MA問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_SupportController( )
        {
            // Builds a one-row ID/Model/Display list for the "MD_MA100" controller, or null when
            // the controller master has no row for it.
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );
                ret.Columns.Add( "ID", typeof (String) );
                ret.Columns.Add( "Model", typeof (String) );
                ret.Columns.Add( "Display", typeof (String) );

                // マスターデータ読み込み
                DataTable ctrl = QueryMasterData_Controller( new List<string> { "MD_MA100" } );

                // コントローラのマスターデータの結果を入力
                if (ctrl == null || 0 >= ctrl.Rows.Count)
                {
                    ret = null;
                }
                else
                {
                    // ID is fixed; Model and Display are copied from the first controller row.
                    DataRow r = ret.NewRow( );
                    r["ID"] = "MD_MA100";
                    r["Model"] = ctrl.Rows[0]["Model"];
                    r["Display"] = ctrl.Rows[0]["Display"];
                    ret.Rows.Add( r );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     コントローラマスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_Controller( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );
                // Columns that Controller_Regist fills through QMD_Controller_RegistDetail. Names
                // and types here must match what that method writes, or the row assignment throws.
                ret.Columns.Add( "ID", typeof (String) );                       // コントローラID
                ret.Columns.Add( "Model", typeof (String) );                    // コントローラモデルバージョン
                ret.Columns.Add( "Display", typeof (String) );                  // 表示用モデルバージョン
                ret.Columns.Add( "Page", typeof (UInt32) );                     // 定周期入力範囲蓄積のページ数
                ret.Columns.Add( "SupportIOModule", typeof (String[]) );        // ユニットで設定可能なモデルの定義
                ret.Columns.Add( "ServoUnitMax", typeof (UInt32) );             // サーボユニット最大数
                ret.Columns.Add( "InputUnitMax", typeof (UInt32) );             // 入力ユニット最大数
                ret.Columns.Add( "OutputUnitMax", typeof (UInt32) );            // 出力ユニット最大数
                ret.Columns.Add( "ServoEventMax", typeof (UInt32) );            // サーボイベント割付最大数
                ret.Columns.Add( "InputEventMax", typeof (UInt32) );            // 入力イベント割付最大数
                ret.Columns.Add( "OutputEventMax", typeof (UInt32) );           // 出力イベント割付最大数
                ret.Columns.Add( "InputAssignMax", typeof (UInt32) );           // 入力信号アサイン数
                ret.Columns.Add( "OutputAssignMax", typeof (UInt32) );          // 出力信号アサイン数
                ret.Columns.Add( "DEF_PC_IP", typeof (String) );                // PC IPアドレスデフォルト値
                ret.Columns.Add( "DEF_PC_SB", typeof (String) );                // PC サブネットマスクデフォルト値
                ret.Columns.Add( "DEF_PC_DF", typeof (String) );                // PC デフォルトゲートウェイデフォルト値
                ret.Columns.Add( "DEF_MA_IP", typeof (String) );                // MAアクセスポート側のIPアドレスデフォルト値（プロジェクトファイルには不要）
    
                // データ登録
                if (in_QueryKey == null || in_QueryKey.Count == 0)
                {
                    // Without keys the current ModelId is looked up; otherwise each non-empty key
                    // is tried in turn and empty strings are skipped. A repeated key asks CMA100
                    // to register again.
                    QMD_Controller_Regist( ModelId, ret );        // すべてのデータを登録する
                }
                else
                {
                    foreach (String s in in_QueryKey)
                    {
                        if (0 < s.Length)
                        {             // 空ではない
                            QMD_Controller_Regist( s, ret );          // 対象IDのデータを登録する
                        }
                    }
                }

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    // An empty result becomes null, which OpenProjectFile and
                    // GetCmPlatForm_MAVersioninfo treat as an unknown controller.
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     コントローラのデータ登録を行う
        /// </summary>
        /// <param name="in_ID">コントローラID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_Controller_Regist( String in_ID, DataTable in_tbl )
        {
            // An empty id or "MD_MA100" both register the controller rows of CMA100; any other id
            // adds nothing, which is how an unknown model gets a null table.
            if (0 >= in_ID.Length || "MD_MA100" == in_ID)
            {
                CMA100.GetInstance( ).Controller_Regist( in_tbl );
            }
        }

        /// <summary>
        ///     コントローラマスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <param name="in_tbl"></param>
        /// <param name="in_ID"></param>
        /// <param name="in_Model"></param>
        /// <param name="in_Display"></param>
        /// <param name="in_Page"></param>
        /// <param name="in_SupportIOModule"></param>
        /// <param name="in_ServoUnitMax"></param>
        /// <param name="in_InputUnitMax"></param>
        /// <param name="in_OutputUnitMax"></param>
        /// <param name="in_ServoEventMax"></param>
        /// <param name="in_InputEventMax"></param>
        /// <param name="in_OutputEventMax"></param>
        /// <param name="in_InputAssignMax"></param>
        /// <param name="in_OutputAssignMax"></param>
        /// <param name="in_PC_IP"></param>
        /// <param name="in_PC_SB"></param>
        /// <param name="in_PC_DF"></param>
        /// <param name="in_MA_IP"></param>
        public void QMD_Controller_RegistDetail(DataTable in_tbl
                                                 , String in_ID, String in_Model, String in_Display, UInt32 in_Page
                                                 , String[] in_SupportIOModule
                                                 , UInt32 in_ServoUnitMax, UInt32 in_InputUnitMax, UInt32 in_OutputUnitMax
                                                 , UInt32 in_ServoEventMax, UInt32 in_InputEventMax, UInt32 in_OutputEventMax
                                                 , UInt32 in_InputAssignMax, UInt32 in_OutputAssignMax
                                                 , String in_PC_IP, String in_PC_SB, String in_PC_DF, String in_MA_IP )
        {
            // Public callback with which the model appends one controller row. in_tbl must carry
            // the columns defined in QueryMasterData_Controller, and SupportIOModule holds the
            // string array itself.
            DataRow r = in_tbl.NewRow( );
            r["ID"] = in_ID;
            r["Model"] = in_Model;
            r["Display"] = in_Display;
            r["Page"] = in_Page;
            r["SupportIOModule"] = in_SupportIOModule;
            r["ServoUnitMax"] = in_ServoUnitMax;
            r["InputUnitMax"] = in_InputUnitMax;
            r["OutputUnitMax"] = in_OutputUnitMax;
            r["ServoEventMax"] = in_ServoEventMax;
            r["InputEventMax"] = in_InputEventMax;
            r["OutputEventMax"] = in_OutputEventMax;
            r["InputAssignMax"] = in_InputAssignMax;
            r["OutputAssignMax"] = in_OutputAssignMax;
            r["DEF_PC_IP"] = in_PC_IP;
            r["DEF_PC_SB"] = in_PC_SB;
            r["DEF_PC_DF"] = in_PC_DF;
            r["DEF_MA_IP"] = in_MA_IP;
            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     IOモジュールマスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_IOModule( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );
                // IO module columns; IsServoIO must receive a Boolean for every row, because
                // IsServoIO() casts the cell without a null test.
                ret.Columns.Add( "ID", typeof (String) );                    // モジュールID
                ret.Columns.Add( "Display", typeof (String) );               // 表示用名前
                ret.Columns.Add( "IsServoIO", typeof (Boolean) );            // サーボからのIO情報か
                ret.Columns.Add( "InputSignalMax", typeof (UInt32) );        // 入力信号最大明細数
                ret.Columns.Add( "OutputSignalMax", typeof (UInt32) );       // 出力信号最大明細数

                // データ登録
                if (in_QueryKey == null || in_QueryKey.Count == 0)
                {
                    // A null id is passed through to CMA100 for the all-modules case; a key list
                    // passes each id in turn.
                    QMD_IOModule_Regist( null, ret );        // すべてのデータを登録する
                }
                else
                {
                    foreach (String s in in_QueryKey)
                    {
                        if (0 < s.Length)
                        {             // 空ではない
                            QMD_IOModule_Regist( s, ret );          // 対象IDのデータを登録する
                        }
                    }
                }

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     IOモジュールのデータ登録を行う
        /// </summary>
        /// <param name="in_ID">IOモジュールID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_IOModule_Regist( String in_ID, DataTable in_tbl )
        {
            // Unlike the controller lookup, this tests the manager's ModelId, not the requested
            // id, so any id is forwarded while the model is "MD_MA100".
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).IOModule_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     IOモジュールマスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <param name="in_tbl">登録対象テーブル</param>
        /// <param name="in_ID">モジュールID</param>
        /// <param name="in_Display">表示用名前</param>
        /// <param name="in_IsServoIO">サーボからのIO情報か</param>
        /// <param name="in_InputSignalMax">入力信号最大数</param>
        /// <param name="in_OutputSignalMax">出力信号最大数</param>
        public void QMD_IOModule_RegistDetail(DataTable in_tbl, String in_ID, String in_Display, Boolean in_IsServoIO, 
                                                UInt32 in_InputSignalMax, UInt32 in_OutputSignalMax )
        {
            // Callback for one IO module row, matching the five columns of
            // QueryMasterData_IOModule.
            DataRow r = in_tbl.NewRow( );
            r["ID"] = in_ID;
            r["Display"] = in_Display;
            r["IsServoIO"] = in_IsServoIO;
            r["InputSignalMax"] = in_InputSignalMax;
            r["OutputSignalMax"] = in_OutputSignalMax;
            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     システム信号マスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_SystemSignal( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );
                // System signal columns. Order sets the graph stacking from the inside out,
                // starting at 0.
                ret.Columns.Add( "ID", typeof (String) );                     // 信号ID
                ret.Columns.Add( "Display", typeof (String) );                // 表示用名前
                ret.Columns.Add( "Tooltip", typeof (String) );                // 信号名詳細
                ret.Columns.Add( "IsInputSignal", typeof (Boolean) );         // 入力信号か
                ret.Columns.Add( "IsEssential", typeof (Boolean) );           // 必須信号か
                ret.Columns.Add( "Order", typeof (UInt32) );                  // グラフ用 内側から順番に 0,1,2,...


                // データ登録
                if (in_QueryKey == null || in_QueryKey.Count == 0)
                {
                    // A null id is forwarded for the all-signals case; each non-empty key is
                    // forwarded separately.
                    QMD_SystemSignal_Regist( null, ret );         // すべてのデータを登録する
                }
                else
                {
                    foreach (String s in in_QueryKey)
                    {
                        if (0 < s.Length)
                        {              // 空ではない
                            QMD_SystemSignal_Regist( s, ret );           // 対象IDのデータを登録する
                        }
                    }
                }

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     システム信号のデータ登録を行う
        /// </summary>
        /// <param name="in_ID">システム信号ID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_SystemSignal_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100"; otherwise the table stays empty and the
            // query returns null.
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance().SystemSignal_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     システム信号マスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <param name="in_tbl">登録対象テーブル</param>
        /// <param name="in_ID">システム信号ID</param>
        /// <param name="in_Display">表示用名前</param>
        /// <param name="in_Tooltip">信号名詳細</param>
        /// <param name="in_IsInput">入力信号か</param>
        /// <param name="in_IsEssential">必須信号</param>
        /// <param name="in_Order">グラフ用表示順序</param>
        public void QMD_SystemSignal_RegistDetail( DataTable in_tbl, String in_ID, String in_Display, String in_Tooltip, 
                                                    Boolean in_IsInput, Boolean in_IsEssential, UInt32 in_Order )
        {
            // Callback for one system signal row; the columns must match
            // QueryMasterData_SystemSignal, including IsInputSignal for in_IsInput.
            DataRow r = in_tbl.NewRow( );
            r["ID"] = in_ID;
            r["Display"] = in_Display;
            r["Tooltip"] = in_Tooltip;
            r["IsInputSignal"] = in_IsInput;
            r["IsEssential"] = in_IsEssential;
            r["Order"] = in_Order;
            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     サーボ信号マスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_ServoSignal( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );
                // Servo signal columns use DisplayBase and TooltipBase instead of the Display and
                // Tooltip of the system signal table.
                ret.Columns.Add( "ID", typeof (String) );                // 信号ID
                ret.Columns.Add( "DisplayBase", typeof (String) );       // 表示用名前
                ret.Columns.Add( "TooltipBase", typeof (String) );       // 信号名詳細
                ret.Columns.Add( "IsInputSignal", typeof (Boolean) );    // 入力信号か
                ret.Columns.Add( "IsEssential", typeof (Boolean) );      // 必須信号か
                ret.Columns.Add( "Order", typeof (UInt32) );             // グラフ用 内側から順番に 0,1,2,...


                // データ登録
                if (in_QueryKey == null || in_QueryKey.Count == 0)
                {
                    // Same key handling as the system signal query: null for all, otherwise one
                    // call per non-empty key.
                    QMD_ServoSignal_Regist( null, ret );         // すべてのデータを登録する
                }
                else
                {
                    foreach (String s in in_QueryKey)
                    {
                        if (0 < s.Length)
                        {              // 空ではない
                            QMD_ServoSignal_Regist( s, ret );           // 対象IDのデータを登録する
                        }
                    }
                }

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     サーボ信号のデータ登録を行う
        /// </summary>
        /// <param name="in_ID">サーボ信号ID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_ServoSignal_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100".
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).ServoSignal_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     サーボ信号マスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <returns></returns>
        public void QMD_ServoSignal_RegistDetail(DataTable in_tbl, String in_ID, String in_DisplayBase, String in_TooltipBase, 
                                                    Boolean in_IsInput, Boolean in_IsEssential, UInt32 in_Order )
        {
            // Callback for one servo signal row, writing the Base columns of
            // QueryMasterData_ServoSignal.
            DataRow r = in_tbl.NewRow( );
            r["ID"] = in_ID;
            r["DisplayBase"] = in_DisplayBase;
            r["TooltipBase"] = in_TooltipBase;
            r["IsInputSignal"] = in_IsInput;
            r["IsEssential"] = in_IsEssential;
            r["Order"] = in_Order;
            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     サーボユニットマスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_ServoUnitDefault( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );

                // 仕様部分
                ret.Columns.Add( "DisplayBase", typeof (String) );          // 表示用モータ名
                // Servo unit defaults. in_QueryKey is not consulted, so the table always holds
                // every default row the model registers, or null if there is none.
                ret.Columns.Add( "Height", typeof (Decimal) );              // モータ軸心高さ    [mm]
                ret.Columns.Add( "Motortype", typeof (Int32) );             // 可動タイプ
                ret.Columns.Add( "Commandunit", typeof (Int32) );           // コマンドパルス設定
                ret.Columns.Add( "Pitch", typeof (Decimal) );               // ボールねじリードの設定
                ret.Columns.Add( "Pstroke", typeof (Decimal) );             // +オーバートラベル
                ret.Columns.Add( "Nstroke", typeof (Decimal) );             // -オーバートラベル
                ret.Columns.Add( "Reducationnum", typeof (Int32) );         // 速度表示用減速比分子変数
                ret.Columns.Add( "Reducationden", typeof (Int32) );         // 速度表示用減速比分母変数
                ret.Columns.Add( "Usingservoio", typeof (Boolean) );        // サーボ側I/O情報を使用(モジュール自動設定)

                // モニタリング開始条件（内部で使用する定数型が0開始となっているため配列に入れてない）
                ret.Columns.Add( "OTsetting", typeof (Int32) );             // OT
                // Monitoring start conditions; the remaining columns through Showposition are
                // filled by QMD_ServoUnitDefault_RegistDetail in the same names.
                ret.Columns.Add( "Basecommandspeed", typeof (Decimal) );    // 基本速度度
                ret.Columns.Add( "Avgfiltertime", typeof (Decimal) );       // 平均移動フィルタの時間
                ret.Columns.Add( "Accelerationunit", typeof (Int32) );      // 加速度単位指定
                ret.Columns.Add( "Acctime", typeof (Decimal) );             // 加速時定数
                ret.Columns.Add( "Dectime", typeof (Decimal) );             // 減速時定数
                ret.Columns.Add( "Acceleration", typeof (Decimal) );        // 速度表示用加速度変数
                ret.Columns.Add( "Deceleration", typeof (Decimal) );        // 速度表示用減速度変数
                ret.Columns.Add( "Psetwidth", typeof (Decimal) );           // 位置決め完了幅
                ret.Columns.Add( "Startposition", typeof (Decimal) );       // サーボ要求側開始位置 送り側開始位置        
                ret.Columns.Add( "Startspeed", typeof (Decimal) );          // サーボ要求側開始速度 送り側開始速度
                ret.Columns.Add( "Showposition", typeof (Boolean) );        // サーボ目標位置を表示するか(回転型参考表示データCSVファイルで定義)


                // データ登録
                QMD_ServoUnitDefault_Regist( null, ret );

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     サーボユニットのデータ登録を行う
        /// </summary>
        /// <param name="in_ID">サーボユニットID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_ServoUnitDefault_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100"; in_ID is null from the only caller.
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).ServoUnitDefault_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     サーボユニットマスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <returns></returns>
        public void QMD_ServoUnitDefault_RegistDetail(DataTable in_tbl
            , String in_Displaybase                // 表示用モータ名
            , Decimal in_Height                    // モータ軸心高さ    [mm]
            , Int32 in_Motortype                   // 可動タイプ
            , Int32 in_Commandunit                 // コマンドパルス設定
            , Decimal in_Pitch                     // ボールねじリードの設定 [mm/rot]
            , Decimal in_Pstroke                   // +オーバートラベル [mm] 
            , Decimal in_Nstroke                   // -オーバートラベル [mm]
            , Int32 in_Reducationnum               // 速度表示用減速比分子変数
            , Int32 in_Reducationden               // 速度表示用減速比分母変数
            , Boolean in_Usingservoio              // サーボ側I/O情報を使用(モジュール自動設定)
            , Int32 in_OTsetting                   // OT
            , Decimal in_Basecommandspeed          // 基本速度
            , Decimal in_Avgfiltertime             // 平均移動フィルタの時間
            , Int32 in_Accelerationunit            // 加速度単位指定
            , Decimal in_Acctime                   // 加速時定数
            , Decimal in_Aectime                   // 減速時定数
            , Decimal in_Acceleration              // 速度表示用加速度変数
            , Decimal in_Deceleration              // 速度表示用減速度変数
            , Decimal in_Psetwidth                 // 分解能 [移動量/パルス]
            , Decimal in_Startposition             // サーボ要求側開始位置     送り側開始位置
            , Decimal in_Startspeed                // サーボ要求側開始速度     送り側開始速度
            , Boolean in_Showposition
            )
        {
            // Callback for one servo unit default row. Parameter in_Aectime is written to the
            // Dectime column.
            DataRow r = in_tbl.NewRow( );

            // 仕様部分
            r["DisplayBase"] = in_Displaybase;
            r["Height"] = in_Height;
            r["Motortype"] = in_Motortype;
            r["Commandunit"] = in_Commandunit;
            r["Pitch"] = in_Pitch;
            r["Pstroke"] = in_Pstroke;
            r["Nstroke"] = in_Nstroke;
            r["Reducationnum"] = in_Reducationnum;
            r["Reducationden"] = in_Reducationden;
            r["Usingservoio"] = in_Usingservoio;

            r["OTsetting"] = in_OTsetting;


            // モニタリング開始条件
            r["Basecommandspeed"] = in_Basecommandspeed;
            r["Avgfiltertime"] = in_Avgfiltertime;
            r["Accelerationunit"] = in_Accelerationunit;
            r["Acctime"] = in_Acctime;
            r["Dectime"] = in_Aectime;
            r["Acceleration"] = in_Acceleration;
            r["Deceleration"] = in_Deceleration;

            r["Psetwidth"] = in_Psetwidth;
            r["Startposition"] = in_Startposition;
            r["Startspeed"] = in_Startspeed;

            r["Showposition"] = in_Showposition;        //回転型の参考図で使用するため情報を追加

            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     サーボユニットのＭＡ操作初期値マスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_ServoUnitMotorManualDefault( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );

                // Manual-operation defaults. Homingtype and Homingdirection are typed as their
                // enums, so the callback must pass enum values.
                ret.Columns.Add( "JOGSpeed", typeof (Decimal) );                // JOG実行分時間何秒間ONにするか（秒）
                ret.Columns.Add( "STEPSpeed", typeof (Decimal) );               // STEP実行速度
                ret.Columns.Add( "STEPDistP", typeof (Decimal) );               // ＋側ステップ量
                ret.Columns.Add( "STEPDistN", typeof (Decimal) );               // −側ステップ量
                ret.Columns.Add( "Homingtype", typeof (HomingType) );           // 方式
                ret.Columns.Add( "Homingdirection", typeof (HomingDirection) ); // 方向
                ret.Columns.Add( "HOMESpeed", typeof (Decimal) );               // X軸JOG動作速度        [mm/min] 
                ret.Columns.Add( "AprSpeed", typeof (Decimal) );                // 原点復帰アプローチ速度     （原点入力立下りサーチ開始速度）[mm/min]
                ret.Columns.Add( "CrpSpeed", typeof (Decimal) );                // 原点復帰クリープ速度       （原点入力立下りサーチ速度）[mm/min]
                ret.Columns.Add( "Homingdist", typeof (Decimal) );              // 原点復復帰移動量(ZSETダイアログで使用) 


                // データ登録
                QMD_ServoUnitMotorManualDefault_Regist( null, ret );

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     ＭＡ操作用 初期値のデータ登録を行う
        /// </summary>
        /// <param name="in_ID">サーボユニットID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_ServoUnitMotorManualDefault_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100".
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).ServoUnitMotorManualDefault_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     ＭＡ操作用 初期値マスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <returns></returns>
        public void QMD_ServoUnitDefault_RegistDetail(DataTable in_tbl
            , Decimal in_JOGSpeed   // JOG実行分時間何秒間ONにするか（秒）
            , Decimal in_STEPSpeed  // STEP動作速度
            , Decimal in_STEPDistP  // ＋側ステップ量
            , Decimal in_STEPDistN  // −側  ステップ量
            , HomingType in_Homingtype      // 方式
            , HomingDirection in_Homingdirection    // 方向
            , Decimal in_HOMESpeed          // 原点復帰のX軸運転用の速度
            , Decimal in_AprSpeed
            , Decimal in_CrpSpeed
            , Decimal in_Homingdist
            )
        {
            // Same name as the servo unit default callback but a different parameter list; the
            // compiler picks this overload by argument types, and it fills the manual-operation
            // table defined above.
            DataRow r = in_tbl.NewRow();

            // 仕様部分
            r["JOGSpeed"] = in_JOGSpeed;
            r["STEPSpeed"] = in_STEPSpeed;
            r["STEPDistP"] = in_STEPDistP;
            r["STEPDistN"] = in_STEPDistN;
            r["Homingtype"] = in_Homingtype;
            r["Homingdirection"] = in_Homingdirection;
            r["HOMESpeed"] = in_HOMESpeed;
            r["AprSpeed"] = in_AprSpeed;
            r["CrpSpeed"] = in_CrpSpeed;
            r["Homingdist"] = in_Homingdist;

            in_tbl.Rows.Add(r);
        }

        /// <summary>
        ///     入力ユニットマスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_InputUnitDefault( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );

                // マスター定義部分
                ret.Columns.Add( "DisplayBase", typeof (String) );        // 表示用名前
                // Input unit defaults: a display part, then defaults for the HIGH and LOW names
                // and the direct-IO link.
                ret.Columns.Add( "Height", typeof (Decimal) );            // 表示用高さ

                // デフォルト定義部分
                ret.Columns.Add( "HiName", typeof (String) );             // HIGH信号時名前
                ret.Columns.Add( "LoName", typeof (String) );             // LOW信号時名前
                ret.Columns.Add( "IsDirectIO", typeof (Boolean) );        // ダイレクトIO機能リンク対象か
                ret.Columns.Add( "DirectIOType", typeof (Int32) );        // ダイレクトIO機能リンクタイプ


                // データ登録
                QMD_InputUnitDefault_Regist( null, ret );

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    // No rows means null, as for the other default tables.
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     入力ユニットのデータ登録を行う
        /// </summary>
        /// <param name="in_ID">入力ユニットID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_InputUnitDefault_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100".
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).InputUnitDefault_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     入力ユニットマスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <returns></returns>
        public void QMD_InputUnitDefault_RegistDetail(DataTable in_tbl,
                                                        String in_Displaybase,       // システム系、サーボ系を除外した信号出力名称(トグル情報を除外している）
                                                        Decimal in_Height,           // 表示用高さ
                                                        String in_HiName,            // High側表示用名前(トグル情報を除外している）
                                                        String in_LoName,            // Low側表示用名前(トグル情報を除外している）
                                                        Boolean in_IsDirectIOLink,   // ダイレクトIO機能リンク対象か
                                                        Int32 in_DirectIOLinkType)   // ダイレクトIO機能リンクタイプ
        {
            // Callback for one input unit row; DirectIOType takes in_DirectIOLinkType.
            DataRow r = in_tbl.NewRow();

            // マスター定義部
            r["DisplayBase"] = in_Displaybase;
            r["Height"] = in_Height;

            // デフォルト部分
            r["HiName"] = in_HiName;
            r["LoName"] = in_LoName;
            r["IsDirectIO"] = in_IsDirectIOLink;
            r["DirectIOType"] = in_DirectIOLinkType;

            in_tbl.Rows.Add(r);
        }

        /// <summary>
        ///     出力ユニットマスターデータ問い合わせ
        /// </summary>
        /// <returns></returns>
        private DataTable QueryMasterData_OutputUnitDefault( List<String> in_QueryKey )
        {
            DataTable ret = null;

            try
            {
                // テーブル定義
                ret = new DataTable( );

                // マスター定義部分
                ret.Columns.Add( "DisplayBase", typeof (String) );        // 表示用名前
                // Output units have the same columns as input units, except DirectIOType.
                ret.Columns.Add( "Height", typeof (Decimal) );            // 表示用高さ

                // デフォルト定義部分
                ret.Columns.Add( "HiName", typeof (String) );             // HIGH信号時名前
                ret.Columns.Add( "LoName", typeof (String) );             // LOW信号時名前
                ret.Columns.Add( "IsDirectIO", typeof (Boolean) );        // ダイレクトIO機能リンク対象か


                // データ登録
                QMD_OutputUnitDefault_Regist( null, ret );

                // 登録結果に応じて返却値を変更
                if (ret.Rows.Count <= 0)
                {
                    ret = null;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     出力ユニットのデータ登録を行う
        /// </summary>
        /// <param name="in_ID">出力ユニットID</param>
        /// <param name="in_tbl">データを登録する対象のテーブル</param>
        private void QMD_OutputUnitDefault_Regist( String in_ID, DataTable in_tbl )
        {
            // Forwarded only while ModelId is "MD_MA100".
            if ("MD_MA100" == ModelId)
            {
                CMA100.GetInstance( ).OutputUnitDefault_Regist( in_ID, in_tbl );           // モデル固有情報登録
            }
        }

        /// <summary>
        ///     出力ユニットマスターデータ詳細登録処理（内部で使用する)
        /// </summary>
        /// <returns></returns>
        public void QMD_OutputUnitDefault_RegistDetail(DataTable in_tbl,
                                                        String in_Displaybase,       // システム系、サーボ系を除外した信号出力名称(トグル情報を除外している）
                                                        Decimal in_Heiht,            // 表示用高さ
                                                        String in_HiName,            // High側表示用名前(トグル情報を除外している）
                                                        String in_LoName,            // Low側表示用名前(トグル情報を除外している）
                                                        Boolean in_IsDirectIOLink)   // ダイレクトIO機能リンク対象か(現在では、トグル情報を除外しているので出力側は基本Falce
        {
            // Callback for one output unit row; parameter in_Heiht fills the Height column.
            DataRow r = in_tbl.NewRow( );

            // マスター定義部
            r["DisplayBase"] = in_Displaybase;
            r["Height"] = in_Heiht;

            // デフォルト部分
            r["HiName"] = in_HiName;
            r["LoName"] = in_LoName;
            r["IsDirectIO"] = in_IsDirectIOLink;

            in_tbl.Rows.Add( r );
        }

        /// <summary>
        ///     サーボモジュールIDかどうか問い合わせ
        /// </summary>
        /// <returns></returns>
        public Boolean IsServoIO( String in_ModuleId )
        {
            Boolean ret = false;

            try
            {
                // Looks up one module id and returns its IsServoIO flag; an unknown id, or a null
                // or empty table, gives false.
                DataTable dt = QueryMasterData( MasterQueryId.IOModule, new List<string> { in_ModuleId } );
                if (dt != null && 0 < dt.Rows.Count)
                {
                    if ((Boolean) dt.Rows[0]["IsServoIO"])
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        #endregion

        #region アプリケーション情報読み込み
        /// <summary>
        ///     アプリケーション情報（初期値・最終起動状態）読み込み
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode ReadApplicationInfo( )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // 作業フォルダ以下 アプリケーション情報ファイル取得
                String file = GetWorkApplicationInfoPath( );

                // A null path, meaning no usable work folder, leaves the settings untouched and
                // still returns OK.
                if (file != null)
                {
                    // xml読み込み、MAWorksAPP情報、アプリケーション情報 拡張2書式格納
                    XDocument setting = XDocument.Load(file);
                    // The file is parsed completely before any setting changes, so a malformed
                    // file goes to ThrowException with the existing settings intact.
                    ReadAppInfo_Expand2Data(setting.Root);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     作業フォルダ下のアプリケーション情報ファイル取得
        /// </summary>
        private String GetWorkApplicationInfoPath( )
        {
            String SettingFile = null;
            try
            {
                // 作業フォルダ取得
                SettingFile = GetWorkDataPath( );

                // On first use the shipped settings file is copied from the master data folder
                // into the work folder; File.Copy throws when that source is missing.
                if (SettingFile != null)
                {
                    // アプリケーション情報ファイル
                    SettingFile += @"MAWorks.xml";

                    if (!File.Exists( SettingFile ))
                    {
                        // 無ければ共通部の情報をコピー

                        // 共通部取得
                        String masterfile = GetMasterDataPath( );
                        masterfile += @"MAWorks.xml";

                        // コピー
                        File.Copy( masterfile, SettingFile );
                    }

                    // 属性情報を取得
                    FileInfo finfo = new FileInfo( SettingFile );
                    // A read-only flag, which File.Copy carries over from its source, is removed
                    // so that SaveApplicationInfo can overwrite the file later.
                    FileAttributes attr = finfo.Attributes;

                    // 読み取り専用属性なら、読み取り専用属性をはずす
                    if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // 指定されたビットを削除することで、読み取り専用属性をはずす
                        File.SetAttributes( SettingFile, attr & ~FileAttributes.ReadOnly );
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return SettingFile;
        }

        /// <summary>
        /// Maps the parsed XML onto CData settings. Settings are recreated before the root test, so
        /// a file with the wrong root yields fresh defaults. Unknown elements are skipped. A value
        /// that fails to parse throws and stops the walk, keeping the values read so far.
        /// </summary>
        private void ReadAppInfo_Expand2Data( XElement in_root )
        {
            try
            {
                // 設定情報クラスの生成
                CData.GetInstance( ).ReCreateSetting( );

                // ルート判定
                if (CONST_APK.ROOT == in_root.Name)
                {
                    // Subscribed on the freshly created settings object before EditMode is
                    // assigned, so the load itself updates the Professional status bit.
                    CData.GetInstance( ).Setting.Config.EditModeChanged += Config_EditModeChanged;

                    foreach (XElement apk in in_root.Elements( ))
                    {
                        // ApplicationConfig部分のみ対象とする
                        if (CONST_APK.APPCONFIG == apk.Name)
                        {
                            foreach (XElement apkchild in apk.Elements( ))
                            {
                                // エディタモード
                                if (CONST_APK.EDITMODE == apkchild.Name)
                                {
                                    // EditMode is stored as its integer value, the same cast that
                                    // SaveApplicationInfo writes.
                                    CData.GetInstance( ).Setting.Config.EditMode = ( EditModes ) ( Int32.Parse( apkchild.Value ) );
                                }
                                else if (CONST_APK.MONCYCLE == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.MONCYCLE_VALUE == c.Name)
                                        {
                                            // Only the child named by MONCYCLE_VALUE is read;
                                            // other children of the cycle element are ignored.
                                            CData.GetInstance().Setting.Config.MASideCheckCycle = Int32.Parse(c.Value);
                                        }
                                    }
                                }
                                else if (CONST_APK.ISANNSTOP == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.AnnounceStopKey = bool.Parse(apkchild.Value);
                                }
                                else if (CONST_APK.ISSHOWBCT == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.ShowPreCycleTime = bool.Parse(apkchild.Value);
                                }
                                else if (CONST_APK.PRJREFPATH == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.ProjectRefDirectory = apkchild.Value;
                                }
                                else if (CONST_APK.EXTREFPATH == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.ExportRefDirectory = apkchild.Value;
                                }
                                else if (CONST_APK.PREUSENETADP == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.PreUseNetworkAdapter = apkchild.Value;
                                }
                                else if (CONST_APK.ISANNCHGNETW == apkchild.Name)
                                {
                                    CData.GetInstance().Setting.Config.AnnounceChangeNetwork = bool.Parse(apkchild.Value);
                                }
                                else if (CONST_APK.BKNETADPTER == apkchild.Name)
                                {
                                    // Each backup element becomes a new entry appended to the
                                    // list. Children that are missing leave the defaults of
                                    // NetworkAdpterInfo in place.
                                    NetworkAdpterInfo data = new NetworkAdpterInfo();

                                    // 中身取得
                                    foreach( XElement s in apkchild.Elements() )
                                    {
                                        if ( CONST_APK.MAC == s.Name)
                                        {
                                            data.MacAddress = s.Value;
                                        }
                                        else if (CONST_APK.ISDHCP == s.Name)
                                        {
                                            data.IsDHCP = Boolean.Parse(s.Value);
                                        }
                                        else if (CONST_APK.IP == s.Name)
                                        {
                                            data.IPAddress = s.Value;
                                        }
                                        else if (CONST_APK.SB == s.Name)
                                        {
                                            data.Subnetmask = s.Value;
                                        }
                                        else if (CONST_APK.DF == s.Name)
                                        {
                                            data.Defaultgateway = s.Value;
                                        }
                                    }

                                    // 追加
                                    CData.GetInstance().Setting.Config.BackupNetworkAdpterInfo.Add(data);
                                }
                            }
                        }
                        // WindowConfig
                        else if (CONST_APK.WINCONFIG == apk.Name)
                        {
                            // Each child of the window section maps onto its own config object;
                            // unknown dialog names are skipped.
                            foreach (XElement apkchild in apk.Elements())
                            {
                                // メインウィンドウ
                                if (CONST_APK.MAINWIN == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.MainWindowConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.MainWindowConfig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.STATUS == c.Name)
                                        {
                                            // Window status is stored as an int and cast back to
                                            // WindowStatus as is.
                                            CData.GetInstance().Setting.WindowConfig.MainWindowConfig.Status = (WindowStatus)(int.Parse(c.Value));
                                        }
                                        else if (CONST_APK.RIBBONMIN == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.MainWindowConfig.RibbonMinimize = bool.Parse(c.Value);
                                        }
                                    }
                                }
                                // 情報領域
                                else if (CONST_APK.INFOAREA == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InfoAreaConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.INCOLNUM == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InfoAreaConfig.InputStatusColumnNum = int.Parse(c.Value);
                                        }
                                        else if (CONST_APK.OTCOLNUM == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InfoAreaConfig.OutputStatusColumnNum = int.Parse(c.Value);
                                        }
                                    }
                                }
                                // Config
                                else if (CONST_APK.CFGDLG == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ConfigDlgConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ConfigDlgConfig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ConfigDlgConfig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                                // サーボユニット定義ダイアログ
                                else if (CONST_APK.SRVDLG == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ServoUnitDefDlgConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ServoUnitDefDlgConfig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.ServoUnitDefDlgConfig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                                // 入力ユニット定義ダイアログ
                                else if (CONST_APK.INPDLG == apkchild.Name)
                                {
                                    // 入力ユニット定義ダイアログ
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InputUnitDefDlgConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InputUnitDefDlgConfig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.InputUnitDefDlgConfig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                                // 出力ユニット定義ダイアログ
                                else if (CONST_APK.OUTDLG == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.OutputUnitDefDlgConfig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.OutputUnitDefDlgConfig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.OutputUnitDefDlgConfig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                                // 通信接続設定 
                                else if (CONST_APK.CNNDLG == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.CommunicationSettingDlgCongig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.CommunicationSettingDlgCongig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.CommunicationSettingDlgCongig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                                // PLC通信接続設定 
                                else if (CONST_APK.PLCDLG == apkchild.Name)
                                {
                                    foreach (XElement c in apkchild.Elements())
                                    {
                                        if (CONST_APK.HEIGHT == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.PLCCommunicationSettingDlgCongig.Height = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.WIDTH == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.PLCCommunicationSettingDlgCongig.Width = double.Parse(c.Value);
                                        }
                                        else if (CONST_APK.SEPPOS == c.Name)
                                        {
                                            CData.GetInstance().Setting.WindowConfig.PLCCommunicationSettingDlgCongig.SeparatePos = double.Parse(c.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region アプリケーション情報保存
        /// <summary>
        ///     アプリケーション情報保存
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SaveApplicationInfo(Boolean in_IsClosing = false )
        {
            // The file is rebuilt from the current settings rather than edited, so any element
            // this method does not write is dropped on save.
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // 作業フォルダ以下 アプリケーション情報ファイル取得
                String file = GetWorkApplicationInfoPath( );

                if (file != null)
                {
                    // The root carries a fixed version attribute. The element order follows
                    // CONST_APK, but the reader matches by name and does not depend on order.
                    XDocument setting = new XDocument(
                        new XDeclaration( "1.0", "utf-8", null ),
                         new XElement( CONST_APK.ROOT,
                          new XAttribute( CCommonDef.ATTRIBUTE_VERSION, "01.00.00.00" ),

                            new XElement( CONST_APK.APPCONFIG,
                              new XElement( CONST_APK.EDITMODE, ( Int32 ) ( CData.GetInstance( ).Setting.Config.EditMode ) ),
                              new XElement( CONST_APK.MONCYCLE, new XElement(CONST_APK.MONCYCLE_VALUE,
                                            (CData.GetInstance().Setting.Config.MASideCheckCycle))),
                              new XElement( CONST_APK.ISANNSTOP, ( CData.GetInstance( ).Setting.Config.AnnounceStopKey ) ),
                              new XElement( CONST_APK.ISSHOWBCT, ( CData.GetInstance( ).Setting.Config.ShowPreCycleTime ) ),
                              new XElement( CONST_APK.PRJREFPATH, ( CData.GetInstance( ).Setting.Config.ProjectRefDirectory ) ),
                              new XElement( CONST_APK.EXTREFPATH, ( CData.GetInstance( ).Setting.Config.ExportRefDirectory ) ),
                              new XElement( CONST_APK.PREUSENETADP, ( CData.GetInstance( ).Setting.Config.PreUseNetworkAdapter ) ),
                              new XElement( CONST_APK.ISANNCHGNETW, ( CData.GetInstance( ).Setting.Config.AnnounceChangeNetwork ) )
                                        ),

                            new XElement( CONST_APK.WINCONFIG,
                              new XElement( CONST_APK.MAINWIN,
                                new XElement( CONST_APK.HEIGHT, CData.GetInstance( ).Setting.WindowConfig.MainWindowConfig.Height ),
                                new XElement( CONST_APK.WIDTH, CData.GetInstance( ).Setting.WindowConfig.MainWindowConfig.Width ),
                                new XElement( CONST_APK.STATUS, ( Int32 ) ( CData.GetInstance( ).Setting.WindowConfig.MainWindowConfig.Status ) ),
                                new XElement( CONST_APK.RIBBONMIN, ( CData.GetInstance( ).Setting.WindowConfig.MainWindowConfig.RibbonMinimize ) )
                                          ),
                              new XElement( CONST_APK.INFOAREA,
                                new XElement( CONST_APK.HEIGHT, CData.GetInstance( ).Setting.WindowConfig.InfoAreaConfig.Height ),
                                new XElement( CONST_APK.INCOLNUM, ( Int32 ) ( CData.GetInstance( ).Setting.WindowConfig.InfoAreaConfig.InputStatusColumnNum ) ),
                                new XElement( CONST_APK.OTCOLNUM, ( Int32 ) ( CData.GetInstance( ).Setting.WindowConfig.InfoAreaConfig.OutputStatusColumnNum ) )
                                         ),
                              new XElement( CONST_APK.CFGDLG,
                                new XElement( CONST_APK.HEIGHT, CData.GetInstance( ).Setting.WindowConfig.ConfigDlgConfig.Height ),
                                new XElement( CONST_APK.WIDTH, CData.GetInstance( ).Setting.WindowConfig.ConfigDlgConfig.Width ),
                                new XElement( CONST_APK.SEPPOS, CData.GetInstance( ).Setting.WindowConfig.ConfigDlgConfig.SeparatePos )
                                          ),
                              new XElement( CONST_APK.SRVDLG,
                                new XElement( CONST_APK.HEIGHT, CData.GetInstance( ).Setting.WindowConfig.ServoUnitDefDlgConfig.Height ),
                                new XElement( CONST_APK.WIDTH, CData.GetInstance( ).Setting.WindowConfig.ServoUnitDefDlgConfig.Width ),
                                new XElement( CONST_APK.SEPPOS, CData.GetInstance( ).Setting.WindowConfig.ServoUnitDefDlgConfig.SeparatePos )
                                          ),
                              new XElement( CONST_APK.INPDLG,
                                new XElement( CONST_APK.HEIGHT,
                                              CData.GetInstance( ).Setting.WindowConfig.InputUnitDefDlgConfig.Height ),
                                new XElement( CONST_APK.WIDTH,
                                              CData.GetInstance( ).Setting.WindowConfig.InputUnitDefDlgConfig.Width ),
                                new XElement( CONST_APK.SEPPOS,
                                              CData.GetInstance( ).Setting.WindowConfig.InputUnitDefDlgConfig.SeparatePos )
                                          ),
                              new XElement( CONST_APK.OUTDLG,
                                new XElement( CONST_APK.HEIGHT, CData.GetInstance( ).Setting.WindowConfig.OutputUnitDefDlgConfig.Height ),
                                new XElement( CONST_APK.WIDTH, CData.GetInstance( ).Setting.WindowConfig.OutputUnitDefDlgConfig.Width ),
                                new XElement( CONST_APK.SEPPOS,
                                              CData.GetInstance( ).Setting.WindowConfig.OutputUnitDefDlgConfig.SeparatePos )
                                          ),
                              new XElement( CONST_APK.CNNDLG,
                                new XElement( CONST_APK.HEIGHT,
                                              CData.GetInstance( ).Setting.WindowConfig.CommunicationSettingDlgCongig.Height ),
                                new XElement( CONST_APK.WIDTH,
                                              CData.GetInstance( ).Setting.WindowConfig.CommunicationSettingDlgCongig.Width ),
                                new XElement( CONST_APK.SEPPOS,
                                              CData.GetInstance( ).Setting.WindowConfig.CommunicationSettingDlgCongig.SeparatePos )
                                          ),
                              new XElement( CONST_APK.PLCDLG,
                                new XElement( CONST_APK.HEIGHT,
                                              CData.GetInstance( ).Setting.WindowConfig.PLCCommunicationSettingDlgCongig.Height ),
                                new XElement( CONST_APK.WIDTH,
                                              CData.GetInstance( ).Setting.WindowConfig.PLCCommunicationSettingDlgCongig.Width ),
                                new XElement( CONST_APK.SEPPOS,
                                              CData.GetInstance( ).Setting.WindowConfig.PLCCommunicationSettingDlgCongig.SeparatePos )
                                          )
                                      )
                                     )
                                    );

                    // Backup adapter entries are written only when in_IsClosing is false; a save
                    // made with true leaves them out of the new file.
                    if (!in_IsClosing)
                    {
                        // 接続履歴の更新
                        XElement el = setting.Elements(CONST_APK.ROOT).Elements(CONST_APK.APPCONFIG)
                            .Select(p => p).First();
                        // Appended under ApplicationConfig after the simple settings: one element
                        // per list entry, holding the MAC, the DHCP flag, the IP, the mask and the
                        // gateway.
                        foreach (NetworkAdpterInfo data in CData.GetInstance().Setting.Config.BackupNetworkAdpterInfo)
                        {
                            XElement tmpel = new XElement(CONST_APK.BKNETADPTER);
                            el.Add(tmpel);

                            {
                                XElement add = new XElement(CONST_APK.MAC, data.MacAddress);
                                tmpel.Add(add);
                            }
                            {
                                XElement add = new XElement(CONST_APK.ISDHCP, data.IsDHCP);
                                tmpel.Add(add);
                            }
                            {
                                XElement add = new XElement(CONST_APK.IP, data.IPAddress);
                                tmpel.Add(add);
                            }
                            {
                                XElement add = new XElement(CONST_APK.SB, data.Subnetmask);
                                tmpel.Add(add);
                            }
                            {
                                XElement add = new XElement(CONST_APK.DF, data.Defaultgateway);
                                tmpel.Add(add);
                            }
                        }
                    }


                    // Overwrites the file that GetWorkApplicationInfoPath prepared and made
                    // writable.
                    setting.Save( file );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }
        #endregion

        #region プロジェクトファイル関連
        /// <summary>
        ///     タイトル＋プロジェクトファイル
        /// </summary>
        /// <returns></returns>
        public String GetTitleWithProjectFile( )
        {
            // Example: with a read-only project open, the result is the title, two spaces, the
            // read-only prefix text, " - " and the path. With no project open it is the bare
            // title.
            String title = App.GetTitle( );

            try
            {
                // プロジェクトファイルを開いている場合
                if (GetStatus( StatusValue.ProjectOpen ))
                {
                    // タイトルに＋ReadOnly
                    if (GetStatus( StatusValue.ProjectReadOnly ))
                    {
                        title += "  ";
                        title += YeResource.GetString( "TITLE_APP_PREFIX_READONLY" );
                    }

                    title += " - ";
                    title += ProjectFilePath;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return title;
        }

        /// <summary>
        /// 「名前を付けて保存」ダイアログを表示する。 
        /// </summary>
        /// <param name="in_Title" >ダイアログのタイトル</param>
        /// <param name="in_Filter">表示可能なファイルの種類</param>
        /// <param name="in_InitFile">初期ファイル</param>
        /// <param name="in_Extension">拡張子</param>
        /// <param name="in_InitDirectory">初期パス</param>
        public String SaveAsFile(string in_Title, string in_Filter, string in_InitFile, string in_Extension, string in_InitDirectory = "")
        {
            // 戻り値
            String file = "";

            try
            {
                // インスタンスを作成する
                SaveFileDialog saveDlg = new SaveFileDialog();

                // ダイアログのタイトルを設定する
                saveDlg.Title = in_Title;

                // 表示可能なファイルの種類を設定する。
                saveDlg.Filter = in_Filter;

                // An empty or missing start folder falls back to the user's Documents folder.
                String path = in_InitDirectory;
                if (path.Length <= 0 || !Directory.Exists(path))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                saveDlg.InitialDirectory = path;

                // 初期ファイル名を表示する。
                saveDlg.FileName = in_InitFile;

                // 上書き確認ダイアログを禁止
                saveDlg.OverwritePrompt = false;

                // The dialog's own overwrite prompt is off because the extension may be appended
                // after the choice; this loop asks about the final name instead.
                String selecteFile = "";

                while (true)
                {
                    // 「保存」ダイアログを表示する
                    Nullable<bool> result = saveDlg.ShowDialog();

                    // [キャンセル] がクリックされたら、ここで抜ける
                    if (result == false)
                    {
                        // Only an explicit false ends the loop with an empty name, which callers
                        // read as a cancel.
                        selecteFile = "";
                        break;
                    }

                    // ファイル名取得
                    selecteFile = saveDlg.FileName;

                    // 拡張子
                    String selecteEx = Path.GetExtension(selecteFile);
                    // Case-insensitive extension check; a different or missing extension is
                    // appended, not replaced. With .mawx: plan becomes plan.mawx, plan.MAWX stays
                    // as it is, and plan.txt becomes plan.txt.mawx.
                    if (String.Compare(selecteEx, in_Extension, true) != 0)
                    {
                        selecteFile += in_Extension;
                    }

                    // 同一ファイルがあるか
                    if (!File.Exists(selecteFile))
                    {
                        // 無ければ終了
                        break;
                    }

                    // 上書き確認ダイアログ
                    String msg = String.Format(YeResource.GetString("MESSAGE_SAVE_SAMEFILE"), selecteFile);
                    // Any answer other than No accepts the existing file. No shows the dialog
                    // again with only the file name kept.
                    MessageBoxResult mretResult = MessageBox.Show(msg, saveDlg.Title,
                                                                   MessageBoxButton.YesNo, MessageBoxImage.Warning);

                    // 「はい」か
                    if (mretResult != MessageBoxResult.No)
                    {
                        // 終了
                        break;
                    }

                    // ファイル名に戻す
                    saveDlg.FileName = Path.GetFileName(saveDlg.FileName);
                }

                // 選択したファイル名を返却する
                file = selecteFile;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return file;
        }

        /// <summary>
        ///     プロジェクトファイル 新規作成
        /// </summary>
        public MAWErrorCode NewProjectFile( String in_ModelId, String in_ProjectFile )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // The model creates the file, then OpenProjectFile loads it and sets the status
                // bits; any other model id raises SYSTEM_FAIL_NOTSUPT_MODEL.
                if ("MD_MA100" == in_ModelId)
                {                              // モデル固有情報登録
                    ret = CMA100.GetInstance( ).NewProjectFile( in_ProjectFile );
                    if (ret == MAWErrorCode.OK)
                    {
                        // 機能管理の状態は OpenProjectFile内で設定する
                        ret = OpenProjectFile( in_ProjectFile );
                    }
                }
                else
                {
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     プロジェクトファイルを開く
        /// </summary>
        /// <param name="in_ProjectFile"></param>
        /// <returns></returns>
        public MAWErrorCode OpenProjectFile( String in_ProjectFile )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // The reference folder is stored before validation, so even a rejected file moves
                // the next file dialog to its folder.
                CData.GetInstance().Setting.Config.ProjectRefDirectory = Path.GetDirectoryName(in_ProjectFile);

                String version, model;

                // プロジェクトファイルか＆プロジェクトファイル情報取得
                String ext = Path.GetExtension(in_ProjectFile);

                // Checks in order: the .mawx extension, exactly one version attribute that
                // IsSupportVersion accepts, exactly one model attribute known to the controller
                // master, then the model's own loader. Every failure ends in the catch below,
                // including Single throwing on a missing or repeated attribute.
                if (String.Compare(ext, ".mawx", true) != 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }

                XElement projectFileRoot = XElement.Load(in_ProjectFile);

                XAttribute attversion = projectFileRoot.Attributes(CCommonDef.ATTRIBUTE_VERSION).Select(p => p).Single();
                version = attversion.Value;

                // 非対応バージョンのプロジェクトファイルは弾く
                if (IsSupportVersion(version) == false)
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }

                XAttribute attmodel = projectFileRoot.Attributes(CCommonDef.PROJECT_MODEL).Select(p => p).Single();
                model = attmodel.Value;

                // 対応MAチェック
                DataTable dt = QueryMasterData(MasterQueryId.Controller, new List<String> { model } );
                if (dt == null || 0 >= dt.Rows.Count)
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }

                // MA100を開く
                if ("MD_MA100" == model)
                {
                    ret = CMA100.GetInstance( ).OpenProjectFile( in_ProjectFile );
                }


                // 失敗の場合は戻る
                if ( ret != MAWErrorCode.OK )
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }

                // モデルID、バージョン、プロジェクトファイル保存
                _ModelId = model;
                _ProjectVersion = version;
                _ProjectFilePath = in_ProjectFile;

                // 機能の状態にセット
                SetStatus( ALL_STATUS_NON_MODE, false );
                SetStatus( StatusValue.ProjectOpen, true );

                // 読み取り専用 
                FileInfo finfo = new FileInfo( in_ProjectFile );
                if ((finfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    SetStatus( StatusValue.ProjectReadOnly, true );
                }
            }
            catch (Exception)
            {
                // Nothing is rethrown here. The user sees MESSAGE_INVALID_PRJFILE with the path,
                // and the caller gets ERR_INVALID_PRJFILE whatever the cause.
                String message = string.Format(YeResource.GetString("MESSAGE_INVALID_PRJFILE"), in_ProjectFile);
                MessageBox.Show(Application.Current.MainWindow, message, App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);

                ret = MAWErrorCode.ERR_INVALID_PRJFILE;
            }

            return ret;
        }

        /// <summary>
        ///     プロジェクトファイル 変更保存するか判定(trueの場合保存が必要）
        /// </summary>
        /// <returns></returns>
        public Boolean IsSaveProject( )
        {
            // Returns true when the pending action should not go ahead: the user chose Cancel, or
            // chose Yes and the save did not return OK. No, a successful save or an unchanged
            // project return false.
            Boolean issave = false;

            try
            {
                // 変更が検出されたか
                if (low_IsModifyProject( ))
                {
                    MessageBoxResult result =
                        MessageBox.Show( YeResource.GetString( "MESSAGE_MODIFY_PROJECT" ), App.GetTitle( ),
                                         MessageBoxButton.YesNoCancel, MessageBoxImage.Warning );

                    if (MessageBoxResult.Yes == result)
                    {
                        // Saves to the current path; SaveProjectFile opens Save As when that file
                        // is gone or read-only.
                        if (MAWErrorCode.OK != SaveProjectFile( ProjectFilePath ))
                        {
                            issave = true;
                        }
                    }
                    else if (MessageBoxResult.Cancel == result)
                    {
                        issave = true;
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return issave;
        }

        /// <summary>
        ///     現在保存中のプロジェクトファイルから現在の状態に変更があるかどうか
        ///     true:前回から変更点がある　false:前回から変更点なし
        /// </summary>
        /// <returns></returns>
        private Boolean low_IsModifyProject( )
        {
            Boolean ret = false;
            FileStream fs = null;
            MemoryStream ms_old = null;
            MemoryStream ms_now = null;

            CProjectData prj = CData.GetInstance( ).ProjectData;

            try
            {
                // Without a project path the answer is false; with a path whose file no longer
                // exists it is true.
                if (ProjectFilePath != null && 0 < ProjectFilePath.Length)
                {
                    if (!File.Exists( ProjectFilePath ))
                    {
                        // ファイルが無ければ変更あり
                        ret = true;
                    }
                    else
                    {
                        // 現在のデータ取得
                        fs = new FileStream( ProjectFilePath, FileMode.Open, FileAccess.Read, FileShare.Read );

                        // The file's bytes are copied into memory so that the comparison does not
                        // depend on the file staying open.
                        ms_old = new MemoryStream();
                        fs.CopyTo( ms_old );

                        // 作成したいDataからファイルを作成する。
                        ms_now = new MemoryStream( );

                        if ("MD_MA100" == ModelId)
                        {                          // MA100固有情報登録
                            // The model writes the in-memory project into ms_now the way it would
                            // save it, without touching the disk; the two byte streams are then
                            // compared.
                            CMA100.GetInstance( ).SaveProject( "", ProjectFilePath, ref ms_now );
                        }
                        else
                        {
                            var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                            var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                            CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        }

                        // 比較
                        ms_old.Position = 0;
                        // Both streams are rewound because the copy and the writer leave them at
                        // their end.
                        ms_now.Position = 0;

                        // Different lengths decide at once; equal lengths are compared byte by
                        // byte.
                        if (ms_old.Length != ms_now.Length)
                        {
                            ret = true;
                        }
                        else
                        {
                            Int32 readdataOld = 0;
                            Int32 readdataNow = 0;

                            while (true)
                            {
                                // With equal lengths both reads return -1 together at the end, so
                                // the loop stops at the first differing byte or at the end.
                                readdataOld = ms_old.ReadByte( );
                                readdataNow = ms_now.ReadByte( );

                                // 違いがあったとき
                                if (readdataOld != readdataNow)
                                {
                                    ret = true;
                                    break;
                                }

                                // ファイルの終わりだったら終 Byte = -1 //EOF
                                if (-1 == readdataOld)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // Streams are closed even when the model's writer throws.
                if (fs != null) fs.Close( );
                if (ms_old != null) ms_old.Close( );
                if (ms_now != null) ms_now.Close( );
            }

            return ret;
        }

        /// <summary>
        ///     プロジェクトファイル保存
        /// </summary>
        /// <param name="in_ProjectFile"></param>
        /// <returns></returns>
        public MAWErrorCode SaveProjectFile( String in_ProjectFile = "" )
        {
            // An empty path, which is the default, or a path to a missing file opens Save As. A
            // chosen file that turns out read-only restarts the method with an empty path, so the
            // user is asked again until a writable name is given or the dialog is cancelled.
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // ファイル名が未入力
                if (in_ProjectFile.Length <= 0 || !File.Exists(in_ProjectFile))
                {
                    // 名前付け保存実行
                    in_ProjectFile = SaveAsFile(YeResource.GetString("DLG_SAVE_TITLE"),
                                                YeResource.GetString("DLG_PRJFILE_FILTER"), Path.GetFileName(GetInstance( ).ProjectFilePath),
                                                ".mawx", CData.GetInstance().Setting.Config.ProjectRefDirectory);

                    // ファイル名が空のとき＝キャンセルした状態
                    if (0 >= in_ProjectFile.Length)
                    {
                        // An empty result from SaveAsFile means the user cancelled; ERR_NTSAVEPJ
                        // is returned and nothing is written.
                        ret = MAWErrorCode.ERR_NTSAVEPJ;
                        goto Finish;
                    }
                }

                // 選択されたファイルが ReadOnly
                if (File.Exists(in_ProjectFile) && (FileAttributes.ReadOnly == (File.GetAttributes(in_ProjectFile) & FileAttributes.ReadOnly)))
                {
                    // 再度名前付け保存実行
                    return SaveProjectFile("");
                }


                // モデルに従い書き出し処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    // MA100 実行
                    ret = CMA100.GetInstance().SaveProjectFile(_ProjectFilePath, in_ProjectFile);
                }
                else
                {
                    // The model copies from the current _ProjectFilePath to the chosen target,
                    // which also covers Save As into a new file; other models raise
                    // SYSTEM_FAIL_NOTSUPT_MODEL.
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }

                // 保存成功時に処理実行
                if (ret == MAWErrorCode.OK)
                {
                    // アプリケーションバージョンをセット
                    _ProjectVersion = App.GetVersion(false);

                    // プロジェクトファイルのパス設定
                    _ProjectFilePath = in_ProjectFile;

                    // 機能管理のステータスを設定
                    SetStatus(ALL_STATUS_NON_MODE, false);                          // オフライン状態として
                    // After a successful save, the version becomes the application version and the
                    // path becomes the target. The ALL_STATUS_NON_MODE bits are cleared and
                    // ProjectOpen is set, and the target's folder becomes the next dialog's start
                    // folder.
                    SetStatus(StatusValue.ProjectOpen, true);                       // プロジェクトオープン状態として

                    // ファイルの保存場所を履歴更新
                    CData.GetInstance().Setting.Config.ProjectRefDirectory = Path.GetDirectoryName(in_ProjectFile);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

        // Reached directly by the cancel path with ERR_NTSAVEPJ, skipping the state updates.
        Finish:
            return ret;
        }

        /// <summary>
        ///     チャートデータエクスポート
        /// </summary>
        /// <param name="in_ExportFile"></param>
        /// <returns></returns>
        public MAWErrorCode ExportChartData( String in_ExportFile )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // モデルに従い書き出し処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    // The model writes the chart file. Only the two codes below get a warning box
                    // here; any other code is returned to the caller silently.
                    ret = CMA100.GetInstance( ).ExportChartData( in_ExportFile );
                }
                else
                {
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }


                String msg = "";
                // エラーの場合はメッセージを表示
                switch (ret)
                {
                    // ファイルがNullか無効だった
                    case MAWErrorCode.ERR_NOTEXPT_DATA:
                        msg = YeResource.GetString( "MESSAGE_NOTEXPT_DATA" );
                        break;
                    // ファイルに書きんだときにエラーになった
                    case MAWErrorCode.ERR_EXPORT_FAIL:
                        msg = String.Format( YeResource.GetString( "MESSAGE_EXPORT_FAIL" ), in_ExportFile );
                        break;
                    default:
                        break;
                }

                // A box is shown only for a non-OK code that has a message text.
                if (ret != MAWErrorCode.OK && 0 < msg.Length)
                {
                    MessageBox.Show( msg, App.GetTitle( ), MessageBoxButton.OK, MessageBoxImage.Warning );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }
        #endregion

        #region チェック処理
        /// <summary>
        ///     チェック実行
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode Check( )
        {
            // Runs on the Dispatcher thread; a call from another thread waits here for the result.
            if (!CheckAccess( ))
            {
                Func<MAWErrorCode> call = Check;
                return ( MAWErrorCode ) Dispatcher.Invoke( call );
            }

            MAWErrorCode ret = MAWErrorCode.OK;
            DataTable dt = null;

            try
            {
                // チェック中状態にする
                SetStatus( StatusValue.Checking, true );

                // テーブル定義
                dt = new DataTable( );
                // One row per problem found. The model adds rows through Check_MakeResult, and the
                // No column is not filled by that method.
                dt.Columns.Add( "No", typeof (Int32) );                     // 一連番号
                dt.Columns.Add( "Type", typeof (String) );                  // 種類
                dt.Columns.Add( "Target", typeof (String) );                // 対象
                dt.Columns.Add( "Message", typeof (String) );               // メッセージ
                dt.Columns.Add( "RowNo", typeof (Int32) );                  // 対象のインデックス
                dt.Columns.Add( "Page", typeof (Int32) );                   // 定周期データ蓄積のページ数
                dt.Columns.Add( "StartTime", typeof (Decimal) );            // 開始時間


                if ("MD_MA100" == ModelId)
                {                          // MA100固有情報登録
                    ret = CMA100.GetInstance( ).Check( ref dt );
                }
                else
                {
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }

                // The row count decides failure, not the model's return code: any row turns OK
                // into ERR_CHECK_FAIL, and a non-OK code with no rows is kept. Listeners receive
                // the table either way, and the Checking bit is cleared afterwards in finally.
                if (0 < dt.Rows.Count)
                {
                    // エラーあり
                    ret = MAWErrorCode.ERR_CHECK_FAIL;
                }

                // 検証結果をデリゲートで返却する
                CheckResult( this, dt );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // チェック中状態を解除
                SetStatus( StatusValue.Checking, false );
            }

            return ret;
        }

        /// <summary>
        ///     チェック結果用テーブルに追加
        /// </summary>
        /// <param name="out_result"></param>
        /// <param name="in_type"></param>
        /// <param name="in_page"></param>
        /// <param name="in_starttime"></param>
        /// <param name="in_target"></param>
        /// <param name="in_message"></param>
        /// <param name="in_rowno"></param>
        public void Check_MakeResult( ref DataTable out_result, String in_type, String in_target, String in_message,
                                      Int32 in_rowno, Int32 in_page = 1, Decimal in_starttime = 0 )
        {
            try
            {
                // in_page defaults to 1 and in_starttime to 0 for results not tied to a storage
                // page or time.
                DataRow add = out_result.NewRow( );
                add["Type"] = in_type;          //"タイプ";E_CID_SERVOUNIT_DEF のみ使える
                add["Target"] = in_target;      //"表示部対象名";
                add["Message"] = in_message;    //"内容";
                add["RowNo"] = in_rowno;        //"対象している表示行";
                add["Page"] = in_page;          //対象している定周期入力範囲蓄積ページ
                add["StartTime"] = in_starttime;//対象している開始時間
                out_result.Rows.Add( add );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion

        #region ランチャー起動
        /// <summary>
        ///     ランチャー起動
        /// </summary>
        /// <param name="in_LauncherId"></param>
        public MAWErrorCode Launcher( String in_LauncherId )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            String str = "";

            try
            {
                // SigmaWinPLus
                if ("Launcher_SigmaW" == in_LauncherId)
                {
                    // The external tool's path is empty when it is not installed; Process.Start
                    // then throws and the catch reports it.
                    str = GetSigmaWinPlusPath( );
                }
                // マニュアル
                else if ("Launcher_Manual" == in_LauncherId)
                {
                    str = "";
                    // The manual folder is listed in name order and the first .pdf file, compared
                    // case-insensitively, is used. No .pdf leaves str empty, which fails the
                    // existence check below.
                    FileInfo[] fi = ( new DirectoryInfo( GetMasterDataManualPath( ) ) ).GetFiles( );

                    // 名前順に並び替え
                    IEnumerable<FileInfo> fin = fi.OrderBy(o => o.Name);

                    foreach (FileInfo f in fin)
                    {
                        String ext = Path.GetExtension(f.Name);
                        if (0 == String.Compare(ext, ".pdf", true))
                        {
                            str = f.FullName;
                            break;
                        }
                    }

                    // A missing file is reported here, and the method returns OK without starting
                    // anything.
                    if (!File.Exists(str))
                    {
                        String strType = YeResource.GetString("MESSAGE_SYSTEMFAIL"); 
                        String strMsg = String.Format(strType, (UInt32)MAWErrorCode.SYSTEM_FAIL_NOTFIND_MANUAL);
                        MessageBox.Show(strMsg, App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);

                        goto Finish;
                    }
                }
                else if ("Launcher_AlarmListHelper_MA"  == in_LauncherId
                      || "Launcher_AlarmListHelper_Rotary" == in_LauncherId
                      || "Launcher_AlarmListHelper_Linear" == in_LauncherId)
                {
                    String fileName = "";

                    // ファイルパス
                    str = GetMasterDataManualPath( );

                    // MASTERDataフォルダAlarmListを探索
                    str += @"AlarmList\";

                    // Each alarm-list id maps to a fixed PDF in Manual\AlarmList\ under the master
                    // data folder.
                    switch (in_LauncherId)
                    {
                        case "Launcher_AlarmListHelper_MA":
                            fileName = "Controller.pdf";
                            break;
                        case "Launcher_AlarmListHelper_Rotary":
                            fileName = "Rotary.pdf";
                            break;
                        case "Launcher_AlarmListHelper_Linear":
                            fileName = "Linear.pdf";
                            break;

                    }
                    str += fileName;

                    // ファイルがあるかどうか確認
                    if (!File.Exists(str))
                    {
                        String strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        String strMsg = String.Format(strType, (UInt32)MAWErrorCode.SYSTEM_FAIL_NOTFIND_MANUAL);
                        MessageBox.Show(strMsg, App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);

                        goto Finish;
                    }
                }

                // プロセス起動
                Process.Start( str );
            }
            catch (Exception)
            {
                // Any failure is rethrown as an MA exception, including an unknown launcher id
                // whose empty path makes Process.Start throw. The message shows the work-data code
                // for the tool, the manual code for the manual, and 0 otherwise; the exception
                // code is SYSTEM_FAIL_NOTFIND_WKDATAPATH in every case.
                UInt32 uicode = 0;

                String strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                if ("Launcher_SigmaW" == in_LauncherId)
                {
                    uicode = (UInt32)MAWErrorCode.SYSTEM_FAIL_NOTFIND_WKDATAPATH;
                }
                else if ("Launcher_Manual" == in_LauncherId)
                {
                    uicode = (UInt32)MAWErrorCode.SYSTEM_FAIL_NOTFIND_MANUAL;
                }

                String strMsg = String.Format(strType, uicode);
                CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTFIND_WKDATAPATH);
            }

        Finish:
            return ret;
        }

        /// <summary>
        ///     現在使用可能なSigmaWinPlusインストール先のパスを取得
        /// </summary>
        /// <returns></returns>
        public String GetSigmaWinPlusPath( )
        {
            // Returns the full path of the external tool's executable, or empty when no candidate
            // key opens, the install path value is missing, or the file is absent. Any other
            // exception is swallowed and returns whatever ret held at that point.
            String ret = "";

            // SigmaWinPlusインストール情報のレジストリパス候補
            String[] regList = new String[]
                {
                    @"SOFTWARE\IXBEZA ELECTRIC CORP.\SigmaIDE\SigmaWinPlus\SigmaSw\Setup",
                    @"SOFTWARE\IXBEZA ELECTRIC CORP.\SigmaIDE\SigmaWinPlusJ\SigmaSwJ\Setup"
                };

            String regPath = "";

            try
            {
                regPath = "";

                // レジストリパス確認
                foreach (String reg in regList)
                {
                    // Candidates are tried in order, and the first key that opens wins; only its
                    // path is kept, and the key is reopened below.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(reg);

                    if (regKey != null)
                    {
                        regPath = reg;
                        regKey.Close( );
                        break;
                    }
                }

                if (0 < regPath.Length)
                {
                    try
                    {
                        RegistryKey regKey = Registry.LocalMachine.OpenSubKey( regPath );
                        // A missing SystemPath value makes ret null, so the index below throws
                        // NullReferenceException, which returns empty.
                        ret = ( String ) regKey.GetValue( "SystemPath" );

                        if ('\\' != ret[ret.Length - 1])
                        {
                            ret += "\\";
                        }

                        regKey.Close( );
                    }
                    catch (NullReferenceException)
                    {
                        ret = "";
                        goto Finish; 
                    }

                    // Example: SystemPath X\Tool gives X\Tool\BIN\ followed by the executable
                    // name.
                    ret += @"BIN\SigmaWinPlus.exe";

                    if (!File.Exists(ret))
                    {
                        ret = "";
                    }
                }
            }
            catch(Exception)
            {
            }

        Finish:
            // 見つからなかった場合はパスなし
            return ret;
        }
        #endregion

        #region MA操作
        /// <summary>
        ///     MA探索
        /// </summary>
        /// <param name="in_Adpter"></param>
        /// <returns></returns>
        public List<CMAP_FindInfo> FindMA( CMAP_NetworkAdapterInfo in_Adpter )
        {
            List<CMAP_FindInfo> ret = new List<CMAP_FindInfo>();

            List<CMAP_FindInfo> allInfo = new List<CMAP_FindInfo>();

            try
            {
                // PC側IPアドレス設定
                if (MAWErrorCode.OK == ApplyPCSideIP(ref in_Adpter))
                {
                    CMAProvider.GetInstance().FindMA(in_Adpter, allInfo);
                }

                // Only names beginning with "MA" are kept, copied with trailing NUL characters
                // removed. Any exception during the scan is swallowed, and the entries collected
                // so far are returned.
                if (0 < allInfo.Count)
                {
                    // マスターデータ読み込み
                    QueryMasterData(MasterQueryId.SupprtController, null);

                    // サポートしているコントローラのみ
                    foreach (CMAP_FindInfo f in allInfo)
                    {
                        // 名前から対応対象外を除く
                        if ((0 < f.Name.Length) && "MA" == f.Name.Substring(0, "MA".Length))
                        {
                            // 後ろの NULL を無くす
                            CMAP_FindInfo add = new CMAP_FindInfo();
                            add.Name = f.Name.TrimEnd('\0');
                            add.IPAddress = f.IPAddress;
                            add.PortNo = f.PortNo;
                            ret.Add(add);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //何もしない！
            }

            return ret;
        }

        /// <summary>
        ///     検証
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode Verify( )
        {
            // The Veryfying bit is set for the call and cleared in finally, even when the model
            // throws. _Connect treats INF_VERIFY_DISCORD from here as the cue to offer a transfer.
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                SetStatus( StatusValue.Veryfying, true );

                // モデルに従い検証処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    ret = CMA100.GetInstance( ).Verify( );
                }
                else
                {
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException( ex );
            }
            finally
            {
                SetStatus( StatusValue.Veryfying, false );
            }

            return ret;
        }

        /// <summary>
        ///     転送実行
        /// </summary>
        public MAWErrorCode Transfer( )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            bool isStop = false;

            try
            {
                SetStatus( StatusValue.Transfering, true );

                // ＭＡ動作停止
                CMAProvider.GetInstance().CpuControl(MAPCpuCtrlMode.Reset, MAPCpuCtrlFlag.Set);
                // isStop records that the CPU reset was requested, so finally releases it only in
                // that case. If CpuControl itself throws, no release is sent.
                isStop = true;

                // モデルに従い転送処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    ret = CMA100.GetInstance().Transfer();

                    // 戻り値判定
                    if (ret == MAWErrorCode.OK)
                    {
                        // ロードの間に入れる
                        CMAProvider.GetInstance().LoadControl(MAPLoadCtrlMode.Backup, MAPLoadCtrlFlag.Set);
                    }
                }
                else
                {
                    // Other models raise SYSTEM_FAIL_NOTSUPT_MODEL while the CPU is held in reset;
                    // finally still releases it.
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }

            }
            catch (Exception ex)
            {
                CMAException.ThrowException( ex );
            }
            finally
            {
                // Release order: the CPU reset is cleared first, then the Transfering bit.
                if (isStop)
                {
                    // ＭＡ動作開始
                    CMAProvider.GetInstance().CpuControl(MAPCpuCtrlMode.Reset, MAPCpuCtrlFlag.Reset);
                }

                SetStatus( StatusValue.Transfering, false );
            }

            return ret;
        }

        /// <summary>
        ///     ネットワークアダプター情報取得と戻ってきた値から、処理続行が可能化の判定を行う
        /// </summary>
        /// <param name="in_AdpterMac"></param>
        /// <param name="out_Adpter"></param>
        /// <param name="in_IsShowMessage"></param>
        /// <returns></returns>
        public bool IsValidAdpter(string in_AdpterMac, ref CMAP_NetworkAdapterInfo out_Adpter, bool in_IsShowMessage = true)
        {
            // False when the lookup fails or the adapter's IP info is not valid. in_IsShowMessage
            // only controls the warning box, and out_Adpter holds whatever the lookup returned.
            bool ret = true;
            MAPErrorCode val = 0;

            // ネットワークアダプター情報取得
            try
            {
                // 取得
                val = CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(in_AdpterMac, ref out_Adpter);
                if (val != 0 || !out_Adpter.IPInfo.IsValid)
                {
                    // アクセスポート側無効
                    ret = false;

                    // 呼び出しはエラーメッセージ無しの判定があるため
                    if (in_IsShowMessage)
                    {
                        MessageBox.Show(YeResource.GetString("MESSAGE_CONNECT_UNKNOWN_ADPIP"), App.GetTitle(),
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     現在値とバックアップから、必要に応じて接続確認ダイアログを表示する
        /// </summary>
        /// <param name="in_Adpter"></param>
        /// <param name="in_PCIP"></param>
        /// <returns></returns>
        public Boolean CheckAndShowBackUpByChangePCIP(CMAP_NetworkAdapterInfo in_Adpter, CConnectionHistory in_PCIP)
        {
            // Acts only when the AnnounceChangeNetwork setting is on. A DHCP adapter always counts
            // as different; otherwise any differing IP, mask or gateway does. Any dialog result
            // other than OK returns false, and Connect then repeats its loop.
            Boolean ret = true;

            try
            {
                // 設定「ネットワークアダプターの設定変更がある場合、確認ダイアログを表示する」がOnか
                if (CData.GetInstance().Setting.Config.AnnounceChangeNetwork)
                {
                    // 接続履歴情報と、取得したアダプタの情報と差異があるか（完全一致でなければ異なると判定する）
                    if (in_Adpter.IPInfo.IsDHCP
                        || (in_Adpter.IPInfo.IPAddress != in_PCIP.PC_IPAddress)
                        || (in_Adpter.IPInfo.SubnetMask != in_PCIP.PC_SubnetMask)
                        || (in_Adpter.IPInfo.DefaultGateway != in_PCIP.PC_DefaultGateway))
                    {
                        // 差異があったのでダイアログを表示する
                        ChangeNtAdPropertyDlg dlg = new ChangeNtAdPropertyDlg();

                        // cur holds the adapter's present settings and chg the static settings
                        // Connect is about to apply, so the dialog can show both side by side.
                        NetworkAdpterInfo cur;
                        NetworkAdpterInfo chg;
                        cur = new NetworkAdpterInfo();
                        chg = new NetworkAdpterInfo();

                        cur.MacAddress = in_Adpter.MacAddress;
                        cur.IsDHCP = in_Adpter.IPInfo.IsDHCP;
                        cur.IPAddress = in_Adpter.IPInfo.IPAddress;
                        cur.Subnetmask = in_Adpter.IPInfo.SubnetMask;
                        cur.Defaultgateway = in_Adpter.IPInfo.DefaultGateway;

                        chg.MacAddress = in_Adpter.MacAddress;
                        chg.IsDHCP = false;
                        chg.IPAddress = in_PCIP.PC_IPAddress;
                        chg.Subnetmask = in_PCIP.PC_SubnetMask;
                        chg.Defaultgateway = in_PCIP.PC_DefaultGateway;

                        dlg.SetNetworkAdapterInfo(cur, chg);

                        // ダイアログ表示
                        dlg.Owner = Application.Current.MainWindow;
                        Nullable<bool> res = dlg.ShowDialog();

                        // OK以外なら接続しない
                        if (res == null || res != true)
                        {
                            ret = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     PCアクセスポート側のIPアドレス設定
        /// </summary>
        /// <param name="io_ApplyAdpterInfo"></param>
        /// <returns></returns>
        private MAWErrorCode ApplyPCSideIP(ref CMAP_NetworkAdapterInfo io_ApplyAdpterInfo)
        {
            // Applies the requested settings to the adapter with the same MAC and keeps its
            // previous settings as a backup, which IsRestoreNetworkAdapter can offer to put back
            // at exit.
            MAWErrorCode ret = MAWErrorCode.OK;
            MAPErrorCode val = 0;

            NetworkAdpterInfo oldIPInfo;
            oldIPInfo = new NetworkAdpterInfo();

            try
            {
                // 設定ネットワークアダプター取得
                CMAP_NetworkAdapterInfo curAdpter = new CMAP_NetworkAdapterInfo();
                // Lookup failure warns and returns ERR_CONNECT_FAIL_SETADPIP without changing
                // anything.
                val = CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(io_ApplyAdpterInfo.MacAddress, ref curAdpter);
                if (val != 0)
                {
                    // 失敗
                    showMessageBox(YeResource.GetString("MESSAGE_CONNECT_STADPIP_FAIL"),
                        MessageBoxButton.OK, MessageBoxImage.Warning, null);

                    ret = MAWErrorCode.ERR_CONNECT_FAIL_SETADPIP;
                }
                else
                {
                    // 復帰で元に戻すために取っておく
                    oldIPInfo.MacAddress = curAdpter.MacAddress;
                    oldIPInfo.IsDHCP = curAdpter.IPInfo.IsDHCP;
                    oldIPInfo.IPAddress = curAdpter.IPInfo.IPAddress;
                    oldIPInfo.Subnetmask = curAdpter.IPInfo.SubnetMask;
                    oldIPInfo.Defaultgateway = curAdpter.IPInfo.DefaultGateway;

                    // 情報を更新
                    curAdpter.IPInfo.IsDHCP = io_ApplyAdpterInfo.IPInfo.IsDHCP;
                    curAdpter.IPInfo.IPAddress = io_ApplyAdpterInfo.IPInfo.IPAddress;
                    curAdpter.IPInfo.SubnetMask = io_ApplyAdpterInfo.IPInfo.SubnetMask;
                    curAdpter.IPInfo.DefaultGateway = io_ApplyAdpterInfo.IPInfo.DefaultGateway;

                    // プロパティの設定
                    Boolean isDone = false;
                    // isDone reports whether the adapter was actually changed; when it already had
                    // these values, no backup is stored.
                    val = CMAProvider.GetInstance().SetNetworkAdapterIP(curAdpter, ref isDone);

                    // On failure the backup is still stored and the settings file saved at once,
                    // except when the provider reports RESOURCE_ALREADY_EXISTS; a warning is shown
                    // in both cases.
                    if (val != 0)
                    {
                        // 失敗
                        if (val != MAPErrorCode.RESOURCE_ALREADY_EXISTS)
                        {
                            // アラートダイアログで警告を発したので、バックアップは残す
                            CData.GetInstance().Setting.Config.SetBackupNetworkAdpterInfo(oldIPInfo);
                            SaveApplicationInfo();
                        }

                        // 設定失敗
                        showMessageBox(YeResource.GetString("MESSAGE_CONNECT_STADPIP_FAIL"),
                             MessageBoxButton.OK, MessageBoxImage.Warning, null);

                        ret = MAWErrorCode.ERR_CONNECT_FAIL_SETADPIP;
                    }
                    else
                    {
                        // 設定を変更した場合
                        if (isDone)
                        {
                            // バックアップ情報を置き換え（アプリ終了時に復帰一覧にある情報）
                            CData.GetInstance().Setting.Config.SetBackupNetworkAdpterInfo(oldIPInfo);
                            // The backup is saved to the settings file immediately, not only at
                            // exit.
                            SaveApplicationInfo();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // 現在値を取得して返却する
                CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(io_ApplyAdpterInfo.MacAddress, ref io_ApplyAdpterInfo);
            }

            // By now the finally block has overwritten io_ApplyAdpterInfo with the adapter's state
            // after the attempt, whether or not it succeeded.
            return ret;
        }

        /// <summary>
        ///     接続
        /// </summary>
        public MAWErrorCode Connect( Int32 in_HistoryIndex = -1 )
        {
            // Returns the code of the last step run; a cancelled dialog leaves OK. Callers
            // therefore read the Online or ConnctedFail bits for the outcome.
            MAWErrorCode ret = MAWErrorCode.OK;
            ConnectSetDlg dlg = null;
            Boolean isFirst = true;

            CProjectData prj = CData.GetInstance( ).ProjectData;

            // 接続設定デフォルトを生成しておく
            _ConnectInfo = new ConnectSetDlg.CSettingInfo( );

            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;

            // アダプター情報取得用
            CMAP_NetworkAdapterInfo currentAdapter = null;
            try
            {
                // The main window must be the application's MainWindow type, because the
                // connection itself runs through its progress dialog.
                if (mainwindow == null)
                {

                    CMAException.ThrowMAException( MAWErrorCode.NG );
                }

                // Attempt loop. In dialog mode (in_HistoryIndex -1) each repeat shows the same
                // dialog instance again. In history mode only one pass is made, so any continue
                // there ends the loop on the next pass.
                while (true)
                {
                    // ダイアログからの操作があったとき
                    if (-1 == in_HistoryIndex)
                    {
                        // ダイアログ生成
                        if (dlg == null)
                        {
                            dlg = new ConnectSetDlg( );
                            dlg.Owner = Application.Current.MainWindow;
                        }

                        // ダイアログ表示
                        Nullable<bool> confirm = dlg.ShowDialog( );

                        // 設定値を取得
                        if (confirm == false)
                        {
                            break;
                        }

                        // 接続設定情報更新	
                        object ConnectSettingInfo = _ConnectInfo;
                        // GetPropertyData fills _ConnectInfo through the object reference;
                        // CSettingInfo is a class, since the field is later set to null, so the
                        // changes reach the field.
                        dlg.GetPropertyData( ref ConnectSettingInfo );
                    }
                    else
                    {
                        // 履歴ダイアログから

                        // 2回目ならはや抜け
                        if (!isFirst)
                        {
                            break;
                        }

                        isFirst = false;

                        // 選ばれた履歴
                        CConnectSetting conset = prj.CommunicationSetting.ConnectSetting;
                        // An index outside the history list throws and goes to ThrowException.
                        CConnectionHistory hist = conset.ConnectHistory[in_HistoryIndex];

                        // History mode reuses the adapter of the last successful connection. When
                        // none is stored or it cannot be found, the user picks one, and cancelling
                        // ends the loop.
                        _ConnectInfo.NetWorkAdapter = CData.GetInstance().Setting.Config.PreUseNetworkAdapter;

                        // 保持しているアダプター情報が無い、または取得できない場合
                        if (0 >= _ConnectInfo.NetWorkAdapter.Length
                            || 0 != CMAProvider.GetInstance().GetNetWorkAdapterByMacAddress(_ConnectInfo.NetWorkAdapter, ref currentAdapter))
                        {
                            // アダプターを選択させる
                            NetworkAdapterSelectDlg ntdlg = new NetworkAdapterSelectDlg();
                            ntdlg.Owner = Application.Current.MainWindow;

                            Nullable<bool> confirm = ntdlg.ShowDialog();

                            // 設定値を取得
                            if (confirm == false)
                            {
                                break;
                            }

                            _ConnectInfo.NetWorkAdapter = ntdlg.MACAddress;
                        }

                        // 情報を取得
                        _ConnectInfo.PC_MAConnectionSetting.PC_IPAddress = hist.PC_IPAddress;
                        _ConnectInfo.PC_MAConnectionSetting.PC_SubnetMask = hist.PC_SubnetMask;
                        _ConnectInfo.PC_MAConnectionSetting.PC_DefaultGateway = hist.PC_DefaultGateway;
                        _ConnectInfo.PC_MAConnectionSetting.MA_IPAddress = hist.MA_IPAddress;

                        _ConnectInfo.MAChg_IPAddress = conset.MAChg_IPAddress;
                        _ConnectInfo.MAChg_SubnetMask = conset.MAChg_SubnetMask;
                        _ConnectInfo.MAChg_DefaultGateway = conset.MAChg_DefaultGateway;
                    }

                    // ネットワークアダプターの情報を取得+判定
                    if (!IsValidAdpter(_ConnectInfo.NetWorkAdapter, ref currentAdapter))
                    {
                        continue;
                    }

                    //　接続前に成立条件のチェック処理
                    ret = Check( );
                    if (ret != MAWErrorCode.OK)
                    {
                        MessageBox.Show( YeResource.GetString( "MESSAGE_CONNECT_CHECK_FAIL" ), App.GetTitle( ),
                                         MessageBoxButton.OK, MessageBoxImage.Warning );
                        break;
                    }

                    // 通信ポート設定前の判定
                    if (!CMAProvider.GetInstance().SetEthernetPortInfoCheck(_ConnectInfo.PC_MAConnectionSetting.PC_IPAddress))
                    {
                        _Connect_SetPortFail();
                    }
                    else
                    {
                        // アクセスポート側のIPアドレス固定
                        // ポート操作より前に行う必要がある
                        if (!CheckAndShowBackUpByChangePCIP(currentAdapter, _ConnectInfo.PC_MAConnectionSetting))
                        {
                            continue;
                        }

                        // 接続
                        mainwindow.ShowProgressDlg (_Connect);

                        if (GetStatus (StatusValue.Online) || GetStatus (StatusValue.ConnctedFail))
                        {
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // On every exit the dialog is force-closed and _ConnectInfo dropped.
                if (dlg != null)
                {
                    dlg.ForceClose( );
                    dlg = null;
                }

                // 接続設定デフォルト情報
                _ConnectInfo = null;
            }

            return ret;
        }

        /// <summary>
        ///     接続処理
        /// </summary>
        private void _Connect( )
        {
            // Full connection sequence: set the adapter, open the port, connect, check, refuse a
            // controller already in use, check the firmware, write the application version, record
            // history, offer to save, verify and maybe transfer, then set up monitoring. Each step
            // runs only when the one before returned OK, and finally turns the final code into
            // status bits.
            MAWErrorCode ret = MAWErrorCode.OK;
            MAPErrorCode val = 0;
            // Becomes true once the version has been written to the controller; a later failure
            // then also sets ConnctedFailChgNtAd.
            Boolean isMAWorksVerWrite = false;

            // プロジェクトファイル情報から通信設定を取得
            CProjectData prj = CData.GetInstance( ).ProjectData;
            CConfig cfg = CData.GetInstance( ).Setting.Config;

            try
            {
                // Requires both the settings prepared by Connect and a loaded project.
                if (_ConnectInfo != null && prj != null)
                {
                    // 接続中状態に
                    SetStatus( StatusValue.Conncting, true );



                    // 前提として アクセスポート側(PC)のIP設定
                    // NetworkAdpterInfo　型から　CMAP_NetworkAdapterInfo 型に変更
                    CMAP_NetworkAdapterInfo curAdpter = new CMAP_NetworkAdapterInfo();
                    // The adapter is given the static PC-side address from the settings; DHCP is
                    // always off here.
                    curAdpter.MacAddress = _ConnectInfo.NetWorkAdapter;
                    curAdpter.IPInfo = new CMAP_NetworkAdapterIPInfo();
                    curAdpter.IPInfo.IsDHCP = false;
                    curAdpter.IPInfo.IPAddress = _ConnectInfo.PC_MAConnectionSetting.PC_IPAddress;
                    curAdpter.IPInfo.SubnetMask = _ConnectInfo.PC_MAConnectionSetting.PC_SubnetMask;
                    curAdpter.IPInfo.DefaultGateway = _ConnectInfo.PC_MAConnectionSetting.PC_DefaultGateway;

                    ret = ApplyPCSideIP(ref curAdpter);
                    if (ret == MAWErrorCode.OK)
                    {
                        // アクセスポート側ポート初期化
                        val = CMAProvider.GetInstance().SetEthernetPortInfo(_ConnectInfo.PC_MAConnectionSetting.PC_IPAddress);

                        // A port setup failure goes through the same handler Connect uses: the
                        // platform display plus a warning.
                        if (val != 0)
                        {
                            // 失敗
                            ret = _Connect_SetPortFail();
                        }
                        else
                        {
                            // 指定IPアドレスに接続
                            // 起動直後は接続に失敗しやすいので5回まで試行する
                            for (int i = 0; i < 5; i++)
                            {
                                // Up to five attempts, each with a 5000 ms timeout and no provider
                                // retries. After every failure the provider is disconnected and 50
                                // ms pass, so five failures add about 250 ms of pauses to the
                                // timeouts.
                                val = CMAProvider.GetInstance().Connect((UInt16)5000,     // 通信ﾀｲﾑｱｳﾄ時間（ms）
                                                                         (UInt16)5000,  // リトライ時間（ms）
                                                                         (UInt16)0,    // リトライ回数
                                                                        _ConnectInfo.PC_MAConnectionSetting.PC_IPAddress,
                                                                        _ConnectInfo.PC_MAConnectionSetting.MA_IPAddress);

                                if (val == 0)
                                {
                                    break;
                                }

                                CMAProvider.GetInstance().DisConnect();

                                System.Threading.Thread.Sleep(50);
                            }


                            // The last attempt's code decides; a failure warns and returns
                            // ERR_CONNECT_FAIL_PORTOPEN.
                            if (val != 0)
                            {
                                {
                                    showMessageBox(YeResource.GetString("MESSAGE_CONNECT_PTOPEN_FAIL"), MessageBoxButton.OK,
                                        MessageBoxImage.Warning, null);

                                    // サーバー接続失敗
                                    ret = MAWErrorCode.ERR_CONNECT_FAIL_PORTOPEN;
                                }

                            }
                            else
                            {
                                // 機能チェック（2度目！）
                                ret = Check();
                                // The check is repeated now that the link is up.
                                if (ret != MAWErrorCode.OK)
                                {
                                    showMessageBox(YeResource.GetString("MESSAGE_CONNECT_CHECK_FAIL"), MessageBoxButton.OK,
                                        MessageBoxImage.Warning, null);
                                }
                                else
                                {
                                    // 他で接続中かを問い合わせ
                                    DataTable dt = GetMAData(GetMAIds.EtherCheck, null);
                                    // A non-zero Value in the first EtherCheck row means another
                                    // client already holds the controller, so the connection is
                                    // refused.
                                    if (dt != null && 0 < dt.Rows.Count && ((UInt32)dt.Rows[0]["Value"]) != 0)
                                    {
                                        ret = MAWErrorCode.ERR_CONNECT_FAIL_ALREADY;
                                        showMessageBox(YeResource.GetString("MESSAGE_CONNECT_ALREADY_CONNECT"), MessageBoxButton.OK,
                                            MessageBoxImage.Warning, null);
                                    }
                                    else
                                    {
                                        // ファームバージョンをひとまず問い合わせ
                                        String majorstr = "";
                                        dt = GetMAData(GetMAIds.SystemInfo, null);
                                        if (dt != null && 0 < dt.Rows.Count)
                                        {
                                            majorstr = dt.Rows[0]["Versionl"] as String;
                                        }
                                        // The firmware version must have exactly three
                                        // dot-separated parts, with a numeric major part not above
                                        // SUPPORT_FIRM_MVER_MAX. Example: 2.10.0 passes when the
                                        // limit is at least 2, and 2.10 fails on the part count.
                                        // No SystemInfo row leaves an empty string, which splits
                                        // into one part and fails; a non-numeric major part throws
                                        // into the catch.
                                        String[] vlist = majorstr.Split('.');

                                        if (vlist.Length != 3 || CCommonDef.SUPPORT_FIRM_MVER_MAX < Convert.ToUInt32(vlist[0])) // 3つか？ OR MAJORが限界値より上か？
                                        {
                                            // 非対応ファームバージョン
                                            ret = MAWErrorCode.ERR_CONNECT_FAIL_NTSPFMMV;
                                            showMessageBox(YeResource.GetString("MESSAGE_CONNECT_NOTSP_FIRM"), MessageBoxButton.OK,
                                                MessageBoxImage.Warning, null);
                                        }
                                        else
                                        {
                                            // ここまでOKだった場合、バージョンを書き込む
                                            ret = SetMAWorksVersionToMA();
                                            // The version write is the last gate before the
                                            // success steps; from here a failure also sets
                                            // ConnctedFailChgNtAd.
                                            if (ret == MAWErrorCode.OK)
                                            {
                                                isMAWorksVerWrite = true;

                                                // ------------
                                                // 接続成功箇所
                                                // ------------

                                                // MA変更用IP情報を記憶
                                                CConnectSetting conset = prj.CommunicationSetting.ConnectSetting;
                                                // Connection succeeded: remember the controller's
                                                // change-to addresses, add this PC and controller
                                                // pair to the history, and store the adapter for the
                                                // next connection.
                                                conset.MAChg_IPAddress = _ConnectInfo.MAChg_IPAddress;
                                                conset.MAChg_SubnetMask = _ConnectInfo.MAChg_SubnetMask;
                                                conset.MAChg_DefaultGateway = _ConnectInfo.MAChg_DefaultGateway;

                                                //接続履歴情報を保管する
                                                conset.AddConnectionHistory(_ConnectInfo.PC_MAConnectionSetting);


                                                // 次回使用するネットワークを覚える（接続に使用したもの）
                                                cfg.PreUseNetworkAdapter = _ConnectInfo.NetWorkAdapter;

                                                // プロジェクトに変更があれば保存するか確認
                                                if (low_IsModifyProject())
                                                {
                                                    // No ends with ERR_CONNECT_FAIL_NTSAVEPJ. A
                                                    // cancelled Save As is mapped to the same code, and
                                                    // any other save failure also ends the sequence.
                                                    MessageBoxResult res = showMessageBox(YeResource.GetString("MESSAGE_MODIFY_PROJECT"),
                                                        MessageBoxButton.YesNo, MessageBoxImage.Warning, null);

                                                    if (MessageBoxResult.No == res)
                                                    {
                                                        ret = MAWErrorCode.ERR_CONNECT_FAIL_NTSAVEPJ;
                                                        goto Finish;
                                                    }
                                                    ret = SaveProjectFile(ProjectFilePath);
                                                    if (ret == MAWErrorCode.ERR_NTSAVEPJ)
                                                    {
                                                        ret = MAWErrorCode.ERR_CONNECT_FAIL_NTSAVEPJ;
                                                    }

                                                    if (ret != MAWErrorCode.OK)
                                                    {
                                                        goto Finish;
                                                    }
                                                }

                                                // オンライン検証
                                                ret = Verify( );
                                                // Verify outcomes: OK means no transfer is needed
                                                // and setup continues; INF_VERIFY_DISCORD asks the
                                                // user, and Yes transfers; any other code warns and
                                                // stops. Answering No leaves ret at
                                                // INF_VERIFY_DISCORD, which is not OK, so monitor
                                                // setup is skipped and finally takes the failure
                                                // branch.
                                                if (ret == MAWErrorCode.INF_VERIFY_DISCORD)
                                                {
                                                    MessageBoxResult res = showMessageBox(YeResource.GetString("MESSAGE_VERIFY_TRANSFER"),
                                                                                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk, null);

                                                    // 「いいえ」なら転送しない
                                                    if (MessageBoxResult.No == res)
                                                    {
                                                        goto Finish;
                                                    }
                                                }
                                                else if (ret != MAWErrorCode.OK)
                                                {
                                                    showMessageBox(YeResource.GetString("MESSAGE_CONNECT_PTOPEN_FAIL"),
                                                                               MessageBoxButton.OK, MessageBoxImage.Warning, null);
                                                    goto Finish;
                                                }

                                                // 検証結果不整合なし ＝＞転送しない場合
                                                if (ret == MAWErrorCode.OK)
                                                {
                                                    // OK here means the data already matched, so the
                                                    // transfer is skipped.
                                                    goto Finish;
                                                }

                                                // 転送
                                                ret = Transfer();
                                                // A failed transfer leaves ret non-OK, so setup is
                                                // skipped and finally drops the connection.
                                                if (ret != MAWErrorCode.OK)
                                                {
                                                    showMessageBox(YeResource.GetString("MESSAGE_TRANSFER_FAIL"),
                                                                               MessageBoxButton.OK, MessageBoxImage.Warning, null);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            // Setup after success, each step only when the previous one returned OK: force-enable
            // monitor data, send the hold lines, apply the project override before any monitor id
            // is read, load the reference data, then capture the controller's model and version.
            Finish:
                // モニター初期化
                if (ret == MAWErrorCode.OK)
                {
                    // 前提として現在値モニタの許可有効化
                    ret = GetMonitorDataAll(true);
                    if (ret == MAWErrorCode.OK)
                    {
                        ret = SetHoldLineToMA();
                        if (ret == MAWErrorCode.OK)
                        {
                            // オーバーライドのオンはモニター系IDへのアクセス前で
                            ret = SetOverride_On(prj.ChartDef.OverRide);
                            if (ret == MAWErrorCode.OK)
                            {
                                // ロングリストの定義
                                ret = GetReferDataByMA();
                                if (ret == MAWErrorCode.OK)
                                {
                                    DataTable info = GetMAData(GetMAIds.SystemInfo, null);
                                    // Model and version become empty when SystemInfo yields
                                    // nothing; GetCmPlatForm_MAVersioninfo reads these fields
                                    // later.
                                    if (info == null || info.Rows.Count <= 0)
                                    {
                                        // 取得できなかった
                                        _MAModelName = "";
                                        _MAModelVersion = "";
                                    }
                                    else
                                    {
                                        // 取得できた
                                        _MAModelName = info.Rows[0]["Model"] as String;
                                        _MAModelVersion = info.Rows[0]["Versionl"] as String;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    // Any exception counts as a failed connect, and its message is shown
                    // unchanged.
                    ret = MAWErrorCode.ERR_CONNECT_FAIL;
                    showMessageBox(e.Message, MessageBoxButton.OK, MessageBoxImage.Warning, null);
                }
            }
            finally
            {
                // 接続中状態をはずす
                SetStatus( CONNECT_END_STATUS, false );

                // ------------
                if (ret == MAWErrorCode.OK)
                {
                    // モニタリングデータクリア
                    ClearGetMonitorData();

                    // 接続している状態
                    SetStatus( StatusValue.Online, true );

                    // CPU通信切断確認スレッド起動
                    RunOnlineCheckThread();
                }
                else
                {
                    // On success, before this branch, the connecting bits in CONNECT_END_STATUS
                    // are cleared, monitor data is reset, Online is set and both background
                    // threads start. On failure the link is dropped without the output clean-up,
                    // then ConnctedFail is set, plus ConnctedFailChgNtAd when the version was
                    // already written; Connect reads these bits.
                    DisConnect(false);

                    // 接続失敗にして、ネットワークアダプタ情報を変更する。
                    SetStatus((StatusValue.ConnctedFail | (isMAWorksVerWrite ? StatusValue.ConnctedFailChgNtAd : 0))
                                , true);
                }
            }
        }

        /// <summary>
        ///     ポート設定失敗の共通処理
        /// </summary>
        private MAWErrorCode _Connect_SetPortFail( )
        {
            // Always returns ERR_CONNECT_FAIL_SETPORT after showing the communication platform and
            // a warning.
            MAWErrorCode ret = MAWErrorCode.ERR_CONNECT_FAIL_SETPORT;

            try
            {
                // コミュニケーションプラットフォーム表示
                CMAProvider.GetInstance( ).DisplayComminucationPlatform( );

                // メッセージ
                showMessageBox(YeResource.GetString("MESSAGE_CONNECT_SETPORT_FAIL"),
                                              MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     接続確認
        /// </summary>
        public MAWErrorCode IsConnectedMA( )
        {
            // Called every 100 ms by CheckOnlineProc. On OK both time values are posted to
            // CurrentValue listeners with BeginInvoke, so the polling thread does not wait for the
            // UI.
            MAWErrorCode ret = MAWErrorCode.OK;

            decimal dcTimeLine = 0;
            decimal dcTimeReal = 0;

            try
            {
                // モデルに従い転送処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    ret = CMA100.GetInstance( ).IsConnectedMA( out dcTimeLine, out dcTimeReal );
                    if (ret == MAWErrorCode.OK)
                    {
                        // CPUからとれている場合
                        if (GetInstance( ).CurrentValue != null)
                        {
                            // ここで保護されているスレッドから外部スレッドを実行
                            GetInstance().Dispatcher.BeginInvoke(GetInstance().CurrentValue,
                                                                    new object[] { dcTimeLine, dcTimeReal });
                        }
                    }
                }
                else
                {
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }


        /// <summary>
        ///     切断
        /// </summary>
        /// <param name="in_IsClearEtherCheck">[MA連携用] MAとの通信チェック項目などクリアするか</param>
        public MAWErrorCode DisConnect( Boolean in_IsClearEtherCheck = true)
        {
            // Always runs on the Dispatcher thread; background callers such as CheckOnlineProc
            // block until it finishes.
            if (!CheckAccess( ))
            {
                Func<Boolean, MAWErrorCode> call = DisConnect;
                return ( MAWErrorCode ) Dispatcher.Invoke( call, in_IsClearEtherCheck);
            }

            // Holds the register lock for the whole disconnect, so a register read or write on
            // another thread finishes first or waits.
            lock (_RegisterRW)
            {
                MAWErrorCode ret = MAWErrorCode.OK;

                try
                {
                    // 確認フラグをオフ
                    if (in_IsClearEtherCheck)
                    {
                        // 切断処理
                        SetHoldLineToMA(new List<decimal>() { new decimal(0) });
                        SetOverride_On(OverRides.Percent_100);
                        SetEtherCheck_OnOrOff(false);
                    }

                    // プロジェクトファイルの情報クリア
                    CProjectData prj = CData.GetInstance( ).ProjectData;
                    if (prj != null)
                    {
                        // Hold times in the project are emptied whether or not the link was still
                        // up.
                        prj.ChartDef.SetHoldTimes( new List<decimal>( ) );
                    }

                    // 通信確認スレッド終了
                    _FinishCheckOnline = true;

                    //　コミュニケーションプラットフォーム切断処理
                    CMAProvider.GetInstance( ).DisConnect( );
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }

                // The background loops see _FinishCheckOnline at their next test and end on their
                // own. This method does not wait for them, so they may run briefly after it
                // returns.
                return ret;
            }
        }

        /// <summary>
        ///     ComminicationPlatform起動
        /// </summary>
        public MAWErrorCode StartUpComminucationPlatform( Int32 in_Timeout )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // Any non-OK result from the provider is reported as a start-up timeout.
                if (MAPErrorCode.OK != CMAProvider.GetInstance( ).StartUpComminucationPlatform( in_Timeout ))
                {// Timeout
                    ret = MAWErrorCode.ERR_TMOUT_CMSVR_STUP;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }
        #endregion

        #region データ取得関連
        /// <summary>
        ///     モニタリング情報クローズ
        /// </summary>
        /// <returns></returns>
        private MAWErrorCode ClearGetMonitorData( )
        {
            // Unlike the other data calls, this one is not gated on the connection; _Connect calls
            // it just before setting Online.
            MAWErrorCode ret = MAWErrorCode.OK;

            try
            {
                // モデルに従い転送処理を実行する
                if ("MD_MA100" == ModelId)
                {
                    ret = CMA100.GetInstance( ).ClearGetMonitorData( );
                }
                else
                {
                    ret = MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL;
                    var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                    var strMsg = String.Format(strType, (uint)ret);
                    CMAException.ThrowMAException(strMsg, ret);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }

        /// <summary>
        ///     モニタリング情報登録
        ///     ※登録したい時だけ登録するようにして、解除は特に行わない
        /// </summary>
        /// <param name="in_Id"></param>
        /// <param name="in_IsRegist"></param>
        /// <returns></returns>
        public MAWErrorCode RegistGetMonitorData( GetMonitorIds in_Id, Boolean in_IsRegist )
        {
            // Offline calls do nothing and return OK.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).RegistGetMonitorData( in_Id, in_IsRegist );
                    }
                    else
                    {
                        ret = MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL;
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)ret);
                        CMAException.ThrowMAException(strMsg, ret);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     モニタリングデータ全取得
        /// </summary>
        /// <returns>一覧にないものは Nullで返却</returns>
        private MAWErrorCode GetMonitorDataAll( Boolean in_IsForce = false)
        {
            // in_IsForce is passed on to the model: _Connect uses true once after connecting,
            // while the monitor thread uses the default. Offline calls return OK without fetching.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).GetMonitorDataAll( in_IsForce );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     モニタリングデータ一部取得
        /// </summary>
        /// <param name="in_Id"></param>
        /// <param name="in_SubKey">GD_R_NONE の場合はマスター情報から元データを破壊しないように取得</param>
        /// <returns>一覧にないものは Nullで返却</returns>
        public DataTable GetMonitorData( GetMonitorIds in_Id, List<String> in_SubKey = null)
        {
            // Null when offline, and whatever the model returns otherwise.
            DataTable dt = null;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        dt = CMA100.GetInstance( ).GetMonitorData( in_Id, in_SubKey );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return dt;
        }

        /// <summary>
        /// Maximum machine-side speed for one station from the model; 0 when offline.
        /// </summary>
        public Decimal GetMachineSideMaxSpeed(int in_StationNo)
        {
            decimal ret = 0;

            if (CMAProvider.GetInstance().IsConnected())
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance().GetMachineSideMaxSpeed(in_StationNo);
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reference data read from the controller during connect setup; offline calls return OK
        /// without work.
        /// </summary>
        private MAWErrorCode GetReferDataByMA()
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance().IsConnected())
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance().GetReferDataByMA();
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Controller data such as EtherCheck and SystemInfo used by _Connect; null when offline.
        /// </summary>
        private DataTable GetMAData(GetMAIds in_Id, List<String> in_SubKey = null)
        {
            DataTable dt = null;

            if ( CMAProvider.GetInstance( ).IsConnected( ) )
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        dt = CMA100.GetInstance( ).GetMAData(in_Id, in_SubKey);
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return dt;
        }
        #endregion

        #region データ設定関連
        /// <summary>
        ///  通信形態チェック
        /// </summary>
        /// <param name="in_IsOn"></param>
        /// <returns></returns>
        public MAWErrorCode SetEtherCheck_OnOrOff( Boolean in_IsOn )
        {
            // Offline calls send nothing and return OK; the other setters below follow the same
            // pattern.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetEtherCheck_OnOrOff( in_IsOn );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     メイン信号 ON実施
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetMainSignal_On( String in_Id )
        {
            // Forwards the signal id to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetMainSignal_On( in_Id );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     メイン信号     ON/OFF実施
        /// </summary>
        /// <param name="in_Id"></param>
        /// <returns></returns>
        public MAWErrorCode SetMainSignal_OnOrOff( String in_Id, Boolean in_IsOn )
        {
            // Forwards the id and the on/off state to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetMainSignal_OnOrOff( in_Id, in_IsOn );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     軸制御 ON/OFF
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetAxisCtrl_OnOrOff( String in_Id, UInt32 in_StationNo, Boolean in_IsOn )
        {
            // Forwards the axis id, station number and state to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetAxisCtrl_OnOrOff( in_Id, in_StationNo, in_IsOn );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     オーバーライド値設定
        /// </summary>
        /// <param name="in_Override">%</param>
        /// <returns></returns>
        public MAWErrorCode SetOverride_On( MAWorks.Data.OverRides in_Override )
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            // The project's chart override is updated first, even offline, so the setting is kept
            // for the next connection; only the controller write needs the link.
            CProjectData prj = CData.GetInstance( ).ProjectData;
            if (prj != null)
            {
                // プロジェクト側対応
                prj.ChartDef.SetOverride(in_Override);
            }

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetOverride_On( in_Override );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     リダイレクトIO対象の出力装置のIO OutのON/OFF
        /// </summary>
        /// <param name="in_Id"></param>
        /// <param name="in_SubId"></param>
        /// <param name="in_IsOn"></param>
        /// <returns></returns>
        public MAWErrorCode SetCmdOut_OnOrOff( String in_Id, String in_SubId, Boolean in_IsOn )
        {
            // Forwards the id, sub-id and state to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetCmdOut_OnOrOff( in_Id, in_SubId, in_IsOn );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     通信形態チェック
        /// </summary>
        /// <param name="in_IsOn"></param>
        /// <returns></returns>
        public MAWErrorCode SetEtherAns_OnOrOff( Boolean in_IsOn )
        {
            // Forwards the flag to the model while connected; it uses a different model call from
            // SetEtherCheck_OnOrOff.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetEtherAns_OnOrOff( in_IsOn );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     JOG 指定速度
        /// </summary>
        /// <param name="in_Id"></param>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Speed"></param>
        /// <returns></returns>
        public MAWErrorCode SetJOG( String in_Id, String in_UnitName, decimal in_Speed )
        {
            // Forwards the id, unit name and speed to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetJOG( in_Id, in_UnitName, in_Speed );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     動作開始 ステップ動作 「＋」
        /// </summary>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Speed"></param>
        /// <param name="in_Movement"></param>
        /// <returns></returns>
        public MAWErrorCode SetSTEP_P( String in_UnitName, decimal in_Speed, decimal in_Movement )
        {
            // Forwards unit, speed and step distance for the plus direction while connected.
            MAWErrorCode ret = MAWErrorCode.OK;
            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetSTEP_P( in_UnitName, in_Speed, in_Movement );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }
            return ret;
        }

        /// <summary>
        ///     動作開始 ステップ動作 「－」
        /// </summary>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Speed"></param>
        /// <param name="in_Movement"></param>
        /// <returns></returns>
        public MAWErrorCode SetSTEP_N( String in_UnitName, decimal in_Speed, decimal in_Movement )
        {
            // Minus-direction counterpart of SetSTEP_P with the same arguments.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetSTEP_N( in_UnitName, in_Speed, in_Movement );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///      位置決め    
        /// </summary>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Speed"></param>
        /// <param name="in_Position"></param>
        /// <returns></returns>
        public MAWErrorCode SetABS( String in_UnitName, decimal in_Speed, decimal in_Position )
        {
            // Forwards unit, speed and target position while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetABS( in_UnitName, in_Speed, in_Position );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     原点復帰動作
        /// </summary>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Type"></param>
        /// <param name="in_Direction"></param>
        /// <param name="in_Speed"></param>
        /// <param name="in_ASpeed"></param>
        /// <param name="in_CSpeed"></param>
        /// <param name="in_Dist"></param>
        /// <returns></returns>
        public MAWErrorCode SetHOME( String in_UnitName, HomingType in_Type, HomingDirection in_Direction, 
                                     decimal in_Speed, decimal in_ASpeed,decimal in_CSpeed, decimal in_Dist )
        {
            // Forwards every homing parameter unchanged to the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetHOME( in_UnitName, in_Type, in_Direction, in_Speed, in_ASpeed, in_CSpeed, in_Dist );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     ホームオフセットセット
        /// </summary>
        /// <param name="in_UnitName"></param>
        /// <param name="in_Offset"></param>
        /// <returns></returns>
        public MAWErrorCode SetHomeOffset( String in_UnitName, decimal in_Offset )
        {
            // Forwards the unit and offset while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetHomeOffset( in_UnitName, in_Offset );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     外部軸使用モード設定
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetOutAxis( )
        {
            // Takes no arguments; the model decides what to write.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetOutAxis( );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     接続実施時のアプリケーションバージョンを書き込む
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetMAWorksVersionToMA( )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            // The application version string is sent to the controller; _Connect treats a failure
            // here as a failed connect.
            String val = App.GetVersion( false ); 

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetMAWorksVersionToMA( val );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;

        }
        /// <summary>
        ///     ホールド線をMAに反映
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetHoldLineToMA( List<Decimal> in_HoldTime = null )
        {
            // The list is passed on unchanged: _Connect passes null, and DisConnect passes a list
            // with a single 0.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetHoldLineToMA( in_HoldTime );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     チャートループの情報を送付
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetChartLoopToMA( )
        {
            // Sends the project's chart loop data through the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetChartLoopToMA( );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     時間追加線をMAに反映
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode SetEndLineToMA( )
        {
            // Sends the time-extension lines through the model while connected.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).SetEndLineToMA( );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }

        /// <summary>
        ///     緊急停止
        /// </summary>
        /// <returns></returns>
        public MAWErrorCode EmergencyStop( )
        {
            // Sends nothing and returns OK when offline, like the other setters.
            MAWErrorCode ret = MAWErrorCode.OK;

            if (CMAProvider.GetInstance( ).IsConnected( ))
            {
                try
                {
                    // モデルに従い転送処理を実行する
                    if ("MD_MA100" == ModelId)
                    {
                        ret = CMA100.GetInstance( ).EmergencyStop( );
                    }
                    else
                    {
                        var strType = YeResource.GetString("MESSAGE_SYSTEMFAIL");
                        var strMsg = String.Format(strType, (uint)MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                        CMAException.ThrowMAException(strMsg, MAWErrorCode.SYSTEM_FAIL_NOTSUPT_MODEL);
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
            }

            return ret;
        }
        #endregion

        #region レジスタリード・ライト
        /// <summary>
        ///     レジスタリード取得
        /// </summary>
        /// <param name="Req"></param>
        /// <param name="Ans"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterRead( ref MAP_RegRreq Req,
                                           ref MAP_RegRans[] Ans )
        {
            // Serialised by the register lock. Offline gives ERR_NOT_CONNECTED and any provider
            // error gives ERR_REGREAD_FAIL; the provider fills the answer buffers that Ans points
            // to.
            lock (_RegisterRW)
            {

                MAWErrorCode ret = MAWErrorCode.OK;

                try
                {
                    if (!CMAProvider.GetInstance( ).IsConnected( ))
                    {
                        ret = MAWErrorCode.ERR_NOT_CONNECTED;
                    }
                    else
                    {
                        // レジスターリードコール
                        MAPErrorCode val = CMAProvider.GetInstance( ).RegisterRead( ref Req, ref Ans );

                        ret = MAWErrorCode.OK;
                        if (MAPErrorCode.OK != val)
                        {
                            // エラー処理で MAWErrorCode.ERR_REGREAD_FAIL
                            ret = MAWErrorCode.ERR_REGREAD_FAIL;
                        }
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }

                return ret;
            }
        }

        /// <summary>
        ///     レジスタリード取得 WORD専用
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="Address"></param>
        /// <param name="out_val"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterReadWORD( ushort Reg, UInt32 Address, out ushort out_val )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            // out_val stays 0 unless the read succeeds.
            out_val = 0;
            Int32 i = 0;
            MAP_RegRblk[] Blk = new MAP_RegRblk[1];
            MAP_RegRreq Req = new MAP_RegRreq( );
            MAP_RegRans[] Ans = new MAP_RegRans[1];

            try
            {
                i = 0;
                // One block: one WORD at Address in register area Reg, answered into a 2-byte
                // unmanaged buffer.
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.WORD;
                Blk[i].Address = Address;
                Blk[i].Number = 1;
                Ans[i].Size = 2;
                Ans[i].pBuffer = Marshal.AllocCoTaskMem( ( Int32 ) Ans[i].Size );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                // The block struct is copied into unmanaged memory because the request refers to
                // it by pointer.
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegRblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterRead( ref Req, ref Ans );

                if (MAWErrorCode.OK == ret)
                {
                    // The 2 bytes are read back as a ushort in the machine's byte order.
                    out_val = ( ushort ) ( Marshal.PtrToStructure( Ans[i].pBuffer, typeof (ushort) ) );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // Buffers are freed in finally on every path; pointers never allocated are still
                // IntPtr.Zero and are skipped.
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Ans[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Ans[i].pBuffer );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタリード取得 LONG専用
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="Address"></param>
        /// <param name="out_val"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterReadLONG( ushort Reg, UInt32 Address, out UInt32 out_val )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            out_val = 0;
            Int32 i = 0;
            MAP_RegRblk[] Blk = new MAP_RegRblk[1];
            MAP_RegRreq Req = new MAP_RegRreq( );
            MAP_RegRans[] Ans = new MAP_RegRans[1];

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.LONG;
                Blk[i].Address = Address;
                // LONG reads two 16-bit words, so Size is 2 × 2 = 4 bytes, read back as one
                // UInt32.
                Blk[i].Number = 2;
                Ans[i].Size = ( uint ) ( Marshal.SizeOf( typeof (UInt16) ) * ( Blk[i].Number ) );
                Ans[i].pBuffer = Marshal.AllocCoTaskMem( ( Int32 ) Ans[i].Size );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegRblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterRead( ref Req, ref Ans );

                if (MAWErrorCode.OK == ret)
                {
                    out_val = ( UInt32 ) ( Marshal.PtrToStructure( Ans[i].pBuffer, typeof (UInt32) ) );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Ans[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Ans[i].pBuffer );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタリード取得 WORDのBIT毎に読み取る処理
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="DataAddress"></param>
        /// <param name="BitAddress"></param>
        /// <param name="out_Bitval"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterReadBit( ushort Reg, UInt32 DataAddress, ushort BitAddress, out Boolean out_Bitval )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            out_Bitval = false;
            Int32 i = 0;
            MAP_RegRblk[] Blk = new MAP_RegRblk[1];
            MAP_RegRreq Req = new MAP_RegRreq( );
            MAP_RegRans[] Ans = new MAP_RegRans[1];

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.WORD;
                Blk[i].Address = DataAddress;
                Blk[i].Number = 1;

                
                Ans[i].Size = ( uint ) ( Marshal.SizeOf( typeof (UInt16) ) * ( Blk[i].Number ) );
                Ans[i].pBuffer = Marshal.AllocCoTaskMem( ( Int32 ) Ans[i].Size );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegRblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterRead( ref Req, ref Ans );

                if (MAWErrorCode.OK == ret)
                {
                    UInt16 valWORD = ( UInt16 ) ( Marshal.PtrToStructure( Ans[i].pBuffer, typeof (UInt16) ) );
                    // Bit pick: shift right by BitAddress and keep bit 0. Example: word 0x0024
                    // with BitAddress 2 gives (0x0024 >> 2) & 1 = 0x09 & 1 = 1, so true;
                    // BitAddress 3 gives 0x04 & 1 = 0, so false.
                    out_Bitval = 0 != ( ( valWORD >> BitAddress ) & 0x01 );
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Ans[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Ans[i].pBuffer );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタライト
        /// </summary>
        /// <param name="Req"></param>
        /// <param name="Ans"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterWrite( ref MAP_RegWreq Req,
                                           ref MAP_RegWans[] Ans )
        {
            // Same lock and error mapping as RegisterRead; a provider error becomes
            // ERR_REGWRITE_FAIL.
            lock (_RegisterRW)
            {

                MAWErrorCode ret = MAWErrorCode.OK;

                try
                {
                    if (!CMAProvider.GetInstance( ).IsConnected( ))
                    {
                        ret = MAWErrorCode.ERR_NOT_CONNECTED;
                    }
                    else
                    {
                        // レジスターライトコール
                        MAPErrorCode val = CMAProvider.GetInstance( ).RegisterWrite( ref Req, ref Ans );

                        ret = MAWErrorCode.OK;
                        if (MAPErrorCode.OK != val)
                        {
                            // エラー処理で MAWErrorCode.ERR_REGWRITE_FAIL
                            ret = MAWErrorCode.ERR_REGWRITE_FAIL;
                        }
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }

                return ret;
            }
        }

        /// <summary>
        ///     レジスタライト 1 WORD用     
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="Address"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterWriteWORD( UInt16 Reg, UInt32 Address, UInt16 Value )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            Int32 i = 0;
            MAP_RegWblk[] Blk = new MAP_RegWblk[1];
            MAP_RegWans[] Ans = new MAP_RegWans[1];
            MAP_RegWreq Req = new MAP_RegWreq( );

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.WORD;
                Blk[i].Address = Address;
                Blk[i].Number = 1;
                // Value is copied into a 2-byte buffer that the block points to; Ans is only
                // passed through to the provider.
                Blk[i].pBuffer = Marshal.AllocCoTaskMem( sizeof (UInt16) * Blk[i].Number );
                Marshal.StructureToPtr( Value, Blk[i].pBuffer, false );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegWblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterWrite( ref Req, ref Ans );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Blk[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBuffer );
                    }
                    // pBufferMask is never allocated in this method, so it is freed only when it
                    // is non-zero.
                    if (IntPtr.Zero != Blk[i].pBufferMask)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBufferMask );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタライト 1 LONG用
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="Address"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterWriteLONG( UInt16 Reg, UInt32 Address, UInt32 Value )
        {
            MAWErrorCode ret = MAWErrorCode.OK;
            Int32 i = 0;
            MAP_RegWblk[] Blk = new MAP_RegWblk[1];
            MAP_RegWans[] Ans = new MAP_RegWans[1];
            MAP_RegWreq Req = new MAP_RegWreq( );

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.LONG;
                Blk[i].Address = Address;
                // LONG writes two words: a 4-byte buffer holding Value.
                Blk[i].Number = 2;
                Blk[i].pBuffer = Marshal.AllocCoTaskMem( sizeof (UInt16) * Blk[i].Number );
                Marshal.StructureToPtr( Value, Blk[i].pBuffer, false );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegWblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterWrite( ref Req, ref Ans );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Blk[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBuffer );
                    }
                    if (IntPtr.Zero != Blk[i].pBufferMask)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBufferMask );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタライト 1 LONG用（符号付き）
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="Address"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterWriteLONG( UInt16 Reg, UInt32 Address, Int32 Value )
        {
            // Signed overload writing the same 4 bytes, so -1 and 0xFFFFFFFF give identical
            // register contents.
            MAWErrorCode ret = MAWErrorCode.OK;
            Int32 i = 0;
            MAP_RegWblk[] Blk = new MAP_RegWblk[1];
            MAP_RegWans[] Ans = new MAP_RegWans[1];
            MAP_RegWreq Req = new MAP_RegWreq( );

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Type = ( byte ) MAPRegType.LONG;
                Blk[i].Address = Address;
                Blk[i].Number = 2;
                Blk[i].pBuffer = Marshal.AllocCoTaskMem( sizeof (UInt16) * Blk[i].Number );
                Marshal.StructureToPtr( Value, Blk[i].pBuffer, false );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof (MAP_RegWblk) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[0], Req.pRegPrm, false );

                ret = RegisterWrite( ref Req, ref Ans );
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (i = 0; i < Ans.Length; i++)
                {
                    if (IntPtr.Zero != Blk[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBuffer );
                    }
                    if (IntPtr.Zero != Blk[i].pBufferMask)
                    {
                        Marshal.FreeCoTaskMem( Blk[i].pBufferMask );
                    }
                }
                if (IntPtr.Zero != Req.pRegPrm)
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     レジスタライト WORDのBIT毎に書き込む処理
        /// </summary>
        /// <param name="Reg"></param>
        /// <param name="DataAddress"></param>
        /// <param name="bitval"></param>
        /// <param name="bitmsk"></param>
        /// <returns></returns>
        public MAWErrorCode RegisterWriteBit(ushort Reg, UInt32 DataAddress, ushort bitval, ushort bitmsk )
        {
            // Reads the word, combines it with the arguments, and writes it back as two separate
            // register calls, each taking the lock on its own.
            MAWErrorCode ret = MAWErrorCode.OK;
            Int32 i = 0;
            MAP_RegRblk[] Blk = new MAP_RegRblk[1];
            MAP_RegRreq Req = new MAP_RegRreq( );
            MAP_RegRans[] Ans = new MAP_RegRans[1];
            MAP_RegWblk[] Blk2 = new MAP_RegWblk[1];
            MAP_RegWans[] Ans2 = new MAP_RegWans[1];
            MAP_RegWreq Req2 = new MAP_RegWreq( );

            try
            {
                i = 0;
                Blk[i].Reg = Reg;
                Blk[i].Address = DataAddress;
                Blk[i].Type = ( byte ) MAPRegType.WORD;
                Blk[i].Number = 1;



                Ans[ i ].Size = ( uint )( Marshal.SizeOf( typeof( UInt16 ) ) * ( Blk[ i ].Number ) );
                Ans[ i ].pBuffer = Marshal.AllocCoTaskMem( ( Int32 )Ans[ i ].Size );

                Req.BlockCnt = 1;
                Req.ErrorInf = 0;
                Req.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof( MAP_RegRblk ) ) * Blk.Length );
                Marshal.StructureToPtr( Blk[ 0 ], Req.pRegPrm, false );

                ret = RegisterRead( ref Req, ref Ans );

                if ( MAWErrorCode.OK == ret )
                {
                    // マスクをＯＦＦにしたものに対して、値を設定する
                    UInt16 valWORD = ( UInt16 )( Marshal.PtrToStructure( Ans[ i ].pBuffer, typeof( UInt16 ) ) );

                    // マスク適用後に値を設定
                    valWORD &= bitmsk;
                    // bitmsk selects the bits to keep and bitval the bits to set: new = (old AND
                    // bitmsk) OR bitval. Example: old 0x00F0, bitmsk 0xFFEF and bitval 0x0001 give
                    // 0x00E0 OR 0x0001 = 0x00E1, clearing bit 4 and setting bit 0.
                    valWORD |= bitval;

                    // 変更した値を設定する
                    Blk2[ i ].Reg = Reg;
                    Blk2[ i ].Type = ( byte )MAPRegType.WORD;
                    Blk2[ i ].Address = DataAddress;
                    Blk2[ i ].Number = 1;
                    Blk2[ i ].pBuffer = Marshal.AllocCoTaskMem( sizeof( UInt16 ) * Blk2[ i ].Number );
                    Marshal.StructureToPtr( valWORD, Blk2[ i ].pBuffer, false );

                    Req2.BlockCnt = 1;
                    Req2.ErrorInf = 0;
                    Req2.pRegPrm = Marshal.AllocCoTaskMem( Marshal.SizeOf( typeof( MAP_RegWblk ) ) * Blk2.Length );
                    Marshal.StructureToPtr( Blk2[ 0 ], Req2.pRegPrm, false );

                    // The write is skipped when the read failed, and the read's code is returned.
                    ret = RegisterWrite( ref Req2, ref Ans2 );
                }
            }
            catch ( Exception e )
            {
                CMAException.ThrowException( e );
            }
            finally
            {
                for ( i = 0; i < Ans.Length; i++ )
                {
                    if ( IntPtr.Zero != Ans[ i ].pBuffer )
                    {
                        Marshal.FreeCoTaskMem( Ans[ i ].pBuffer );
                    }
                }
                if ( IntPtr.Zero != Req.pRegPrm )
                {
                    Marshal.FreeCoTaskMem( Req.pRegPrm );
                }

                // Write-side buffers exist only when the read succeeded; otherwise they are still
                // zero and skipped.
                for ( i = 0; i < Blk2.Length; i++ )
                {
                    if ( IntPtr.Zero != Blk2[ i ].pBuffer )
                    {
                        Marshal.FreeCoTaskMem( Blk2[ i ].pBuffer );
                    }
                    if ( IntPtr.Zero != Blk2[i].pBufferMask )
                    {
                        Marshal.FreeCoTaskMem( Blk2[i].pBufferMask );
                    }
                }
                if ( IntPtr.Zero != Req2.pRegPrm )
                {
                    Marshal.FreeCoTaskMem( Req2.pRegPrm );
                }
            }

            return ret;
        }

        /// <summary>
        ///     アクセスポート側の設定を戻す確認ダイアログを表示する必要があるかどうか
        /// </summary>
        /// <returns></returns>
        public Boolean IsRestoreNetworkAdapter()
        {
            // Returns true when the user cancels one of the restore dialogs; the scan then stops
            // and nothing is restored. Otherwise it returns false after restoring every adapter
            // the user chose.
            Boolean ret = false;
            String target = CData.GetInstance().Setting.Config.PreUseNetworkAdapter;

            NetworkAdpterInfo data;
            List<CMAP_NetworkAdapterInfo> addinfo = new List<CMAP_NetworkAdapterInfo>();
            List<CMAP_NetworkAdapterInfo> nowlist = new List<CMAP_NetworkAdapterInfo>();

            CMAP_NetworkAdapterInfo curnetinfo = null;

            CConnectionHistory cntinfo = null;

            try
            {
                // 有効な情報は？
                CProjectData prj = CData.GetInstance().ProjectData;
                if (prj != null)
                {
                    // The first connection history entry supplies the settings offered as the
                    // alternative.
                    List<CConnectionHistory> list = prj.CommunicationSetting.ConnectSetting.ConnectHistory;
                    if (list != null && 1 <= list.Count)
                    {
                        cntinfo = list[0];
                    }
                }

                // ネットワークアダプターを取得
                CMAProvider.GetInstance().GetNetWorkAdapterList(ref nowlist);
                // Only adapters present now that also have a stored backup are considered.
                foreach (CMAP_NetworkAdapterInfo nt in nowlist)
                {
                    // 変更結果情報あり？
                    if (CData.GetInstance().Setting.Config.GetBackupNetworkAdpterInfo(nt.MacAddress, out data))
                    {
                        // 復帰用の情報を作成する
                        curnetinfo = nt.Clone();
                        curnetinfo.IPInfo.IsDHCP = data.IsDHCP;
                        curnetinfo.IPInfo.IPAddress = data.IPAddress;
                        curnetinfo.IPInfo.SubnetMask = data.Subnetmask;
                        curnetinfo.IPInfo.DefaultGateway = data.Defaultgateway;

                        // 変更に差異がありそうか？
                        if (curnetinfo.IPInfo != nt.IPInfo)
                        {
                            // ダイアログを表示して確認させる
                            ExitApp_NtAdDlg dlg = new ExitApp_NtAdDlg();

                            NetworkAdpterInfo chgsetting;
                            chgsetting = new NetworkAdpterInfo();

                            // The alternative settings are offered only for the adapter last used
                            // to connect, and only when a history entry exists; other adapters
                            // show just the backup.
                            if (cntinfo == null || nt.MacAddress != target)
                            {
                                dlg.SetNetworkAdapterInfo(data, null);
                            }
                            else
                            {
                                chgsetting.MacAddress = nt.MacAddress;
                                chgsetting.IsDHCP = false;
                                chgsetting.IPAddress = cntinfo.PC_IPAddress;
                                chgsetting.Subnetmask = cntinfo.PC_SubnetMask;
                                chgsetting.Defaultgateway = cntinfo.PC_DefaultGateway;

                                dlg.SetNetworkAdapterInfo(data, chgsetting);
                            }

                            // ダイアログ表示
                            dlg.Owner = Application.Current.MainWindow;
                            Nullable<bool> res = dlg.ShowDialog();

                            // OK with IsRestor set adds the adapter to the restore list, and OK
                            // without it skips the adapter; any other result counts as cancel.
                            if (res != null && res == true)
                            {
                                if (dlg.IsRestor)
                                {
                                    addinfo.Add(curnetinfo);
                                }
                            }
                            else
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }

                // Restores happen only after all dialogs, and only when nothing was cancelled; the
                // controller is disconnected with full clean-up before the adapters are changed.
                if (!ret && 0 < addinfo.Count)
                {
                    DisConnect(true);

                    // 調べて差異があるので設定を戻す処理を入れる
                    foreach (CMAP_NetworkAdapterInfo info in addinfo)
                    {
                        CMAProvider.GetInstance().RestoreChangeIP(info);
                    }
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return ret;
        }
        #endregion
        #endregion
    }
}
