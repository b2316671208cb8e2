/*
 * Hosts the main tab control and ties each tab to a monitor-data request. When a tab is shown its
 * monitor IDs are registered with true, and when it is left they are registered with false. After
 * the first Loaded it also listens to the function manager's status changes: it hides the
 * manual-control tab while offline, and re-sends the start request for the visible tab when going
 * online. Each selection change is reported to subscribers through ActiveTabChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea
{
    /// <summary>
    /// MainAreaControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MainAreaControl : UserControl
    {
        #region 定数 ---------------------------------------------------------------------

        /// <summary>
        /// グラフ表示に使用するモニターデータ
        /// </summary>
        private const GetMonitorIds CHART_MONID = GetMonitorIds.DebugDrive;

        /// <summary>
        /// 信号アサインに使用するモニターデータ
        /// </summary>
        private const GetMonitorIds SIGAS_MONID = GetMonitorIds.InputStatus;

        /// <summary>
        /// 手動操作に使用するモニターデータ
        /// </summary>
        private const GetMonitorIds MNCTL_MONID = GetMonitorIds.AxisStatus | GetMonitorIds.EncoderType;

        #endregion

        #region メンバ変数 ---------------------------------------------------------------

        /// <summary>
        /// Loadedイベントハンドラ初回処理実施済みフラグ
        /// </summary>
        private bool IsExecLoadedInit;

        #endregion

        #region イベント -----------------------------------------------------------------

        /// <summary>
        /// アクティブなタブが変更された時に送信されるイベントのハンドラのデリゲート
        /// </summary>
        /// <param name="in_ActiveTab"></param>
        public delegate void ActiveTabChangedEventHandler( MainAreaControl.TabType in_ActiveTab );

        /// <summary>
        /// アクティブなタブが変更された時に送信されるイベント
        /// </summary>
        public event ActiveTabChangedEventHandler ActiveTabChanged;

        #endregion

        #region 列挙型 -------------------------------------------------------------------

        /// <summary>
        /// タブの列挙型
        /// </summary>
        public enum TabType
        {
            /// <summary>
            /// Unknown is the value reported when the selected item is none of the three tabs.
            /// </summary>
            Unknown,
            Chart,
            SignalAssign,
            ManualControl,
        }

        #endregion

        #region コンストラクタ -----------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainAreaControl()
        {
            // InitializeComponent creates the tab items that the handlers compare SelectedItem and
            // the event item lists against, so it runs before anything else.
            this.InitializeComponent();

            this.IsExecLoadedInit = false;
        }

        #endregion

        #region イベントハンドラ ---------------------------------------------------------

        /// <summary>
        /// Loaded イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 初回のみ処理を実行
                if (this.IsExecLoadedInit) return;

                // Loaded can be raised more than once, for example when the control is removed
                // from the visual tree and added again. Setting the flag before subscribing keeps
                // StatusChanged attached once, so a status change does not send duplicate
                // requests.
                this.IsExecLoadedInit = true;

                // EVALSYSのステータスの変更をキャッチする
                CFunctionManager.GetInstance().StatusChanged += new CFunctionManager.StatusChangedEventHandler(MainAreaControl_StatusChanged);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ステータスが変更されたときに送信されるイベントのハンドラ
        /// </summary>
        /// <param name="in_Sender"></param>
        /// <param name="in_oldValue"></param>
        void MainAreaControl_StatusChanged(object in_Sender, int in_oldValue)
        {
            try
            {
                // EVALSYSのステータス変更をキャッチ
                CFunctionManager WorkCommon = CFunctionManager.GetInstance();

                // The branch follows the current Online state read from the singleton. Going
                // online shows the manual-control tab. When CompareStatus matches in_oldValue
                // against Online, it also re-sends the start request for whichever tab is already
                // selected, because no SelectionChanged is raised for a tab that stays selected.
                if (WorkCommon.GetStatus(StatusValue.Online) == false)
                {
                    // オフラインに切り替わった場合

                    // 手動操作だったらタブを閉じる
                    if (this.uiMainTabControl.SelectedItem == this.uiManualControlTab)
                    {
                        // Setting SelectedIndex raises uiMainTabControl_SelectionChanged. That
                        // handler sends the manual-control stop request, plus a start request if
                        // the first tab is the chart or signal-assign tab. Doing this before
                        // collapsing keeps a hidden tab from staying selected with its monitoring
                        // still on.
                        this.uiMainTabControl.SelectedIndex = 0;
                    }

                    // 手動操作タブ非表示にする
                    this.uiManualControlTab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // オンラインに切り替わった場合

                    // 手動操作タブ表示
                    this.uiManualControlTab.Visibility = Visibility.Visible;

                    // ステータスがオンラインで、オンラインでないときのオンライン状態(オンラインスキャン)中
                    if (WorkCommon.CompareStatus(in_oldValue, (int)StatusValue.Online))
                    {
                        // 表示しているタブに応じて要求開始
                        if (this.uiMainTabControl.SelectedItem == this.uiChartTab)
                        {
                            // グラフ表示タブ
                            // モニターデータ取得要求を送信
                            CFunctionManager.GetInstance().RegistGetMonitorData(CHART_MONID, true);
                        }
                        else if (this.uiMainTabControl.SelectedItem == this.uiSignalAssignTab)
                        {
                            // 信号アサインタブ
                            // モニターデータ取得要求送信
                            CFunctionManager.GetInstance().RegistGetMonitorData(SIGAS_MONID, true);
                        }
                        else if (this.uiMainTabControl.SelectedItem == this.uiManualControlTab)
                        {
                            // 手動操作タブ
                            // モニターデータ取得要求を送信
                            CFunctionManager.GetInstance().RegistGetMonitorData(MNCTL_MONID, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タブコントロールで表示するタブが変更された時に送信されるイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiMainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Starts as Unknown and stays so when the selected item is none of the three tabs, for
            // example when nothing is selected; that value is still sent to ActiveTabChanged.
            MainAreaControl.TabType newActiveTab = MainAreaControl.TabType.Unknown;
            try
            {
                // SelectedItem only picks the value reported to subscribers. The start and stop
                // requests below are keyed on AddedItems and RemovedItems instead. A switch from
                // Chart to SignalAssign therefore sends the CHART_MONID stop and then the
                // SIGAS_MONID start in the same pass, and an event whose items are none of these
                // tabs sends no request.
                if( uiMainTabControl.SelectedItem == uiChartTab )
                {
                    // グラフ表示を選択した場合
                    newActiveTab = TabType.Chart;
                }
                else if( uiMainTabControl.SelectedItem == uiSignalAssignTab )
                {
                    // 信号アサインを選択した場合
                    newActiveTab = TabType.SignalAssign;
                }
                else if( uiMainTabControl.SelectedItem == uiManualControlTab )
                {
                    // 手動操作を選択した場合
                    newActiveTab = TabType.ManualControl;
                }

                // タブに現れるたびに、モニターデータ取得要求を行う

                // グラフ表示
                if (e.AddedItems.IndexOf(uiChartTab) > -1 )
                {
                    // モニターデータ取得データ開始を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(CHART_MONID, true);
                }

                // グラフ表示
                if (e.RemovedItems.IndexOf(uiChartTab) > -1 )
                {
                    // モニターデータ取得データ停止を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(CHART_MONID, false);
                }

                // 信号アサイン
                if (e.AddedItems.IndexOf(uiSignalAssignTab) > -1)
                {
                    // モニターデータ取得データ開始を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(SIGAS_MONID, true);
                }

                // 信号アサイン
                if (e.RemovedItems.IndexOf(uiSignalAssignTab) > -1)
                {
                    // モニターデータ取得データ停止を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(SIGAS_MONID, false);
                }

                // 手動操作
                if (e.AddedItems.IndexOf(uiManualControlTab) > -1)
                {
                    // モニターデータ取得データ開始を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(MNCTL_MONID, true);
                }

                // 手動操作
                if (e.RemovedItems.IndexOf(uiManualControlTab) > -1)
                {
                    // モニターデータ取得データ停止を送信
                    CFunctionManager.GetInstance().RegistGetMonitorData(MNCTL_MONID, false);
                }

                // グラフ処理コンテントコントローラの動作状態を選択されたタブに応じて変更する
                if (this.ActiveTabChanged != null)
                {
                    // Subscribers are notified after the monitor requests have been sent, and the
                    // null check skips the call when nobody has subscribed.
                    this.ActiveTabChanged(newActiveTab);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }


        #endregion
        
    } // public partial class MainAreaControl : UserControl
} // namespace MAWorks.Presentation.MainArea
