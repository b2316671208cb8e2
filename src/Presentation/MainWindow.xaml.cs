/*
 * Hosts the ribbon, the main area and the information area, and turns ribbon and menu clicks into
 * calls on the function manager, the undo/redo manager and the open project's chart definition.
 * Status, undo/redo and project-change events all end in refreshing the title, the ribbon's chart
 * values and which commands are enabled, and UpdateWindow moves that refresh onto the UI thread.
 * Window size, ribbon state and information-area height are read from the settings at construction
 * and written back on close. The window also serves other views with a modal progress dialog that
 * runs work on a background thread, a click-to-cancel mask that leaves one element uncovered, and
 * the Escape emergency stop.
 */
namespace MAWorks.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Input;
    using System.Windows.Media;

    using Microsoft.Win32;

    using MAWorks.Data;
    using MAWorks.Data.Command;
    using MAWorks.Function;
    using MAWorks.Function.Common;
    using MAWorks.Function.Define;
    using MAWorks.Presentation.MainArea.Dialogs;
    using MAWorks.Presentation.PropertySetting;
    using MAWorks.Resources;

    /// <summary>
    /// メインウィンドウ(リボン、メインエリア、情報エリア)
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region 定数

        /// <summary>
        /// 非常停止キー
        /// </summary>
        private const Key EMERGENCY_STOP_KEY = Key.Escape;

        /// <summary>
        /// エクスポートファイルの種類
        /// </summary>
        private const string EXPORT_FILTER = "テキストファイル (*.txt)|*.txt";

        #endregion

        #region クラスメンバ変数定義

        /// <summary>
        /// 表示中の進捗ダイアログ
        /// </summary>
        private Window _Progress;

        /// <summary>
        /// マスク中のキャンセル処理
        /// </summary>
        private Action _MaskCancelAction;

        /// <summary>
        /// 情報エリアの高さ
        /// </summary>
        private double _InfoAreaHeight;

        #endregion

        #region プロパティ定義

        /// <summary>
        /// 表示中の進捗ダイアログ(表示していない場合はnull)
        /// </summary>
        public Window Progress
        {
            // The field is set just before the dialog is shown and reset in a finally block once
            // it closes, so it is null whenever no progress dialog is open.
            get { return this._Progress; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                // Window settings are applied before the event subscriptions and the first
                // refresh, so the restored size and ribbon state are in place when the window
                // first appears.
                this.ApplyWindowConfig();

                CFunctionManager.GetInstance().StatusChanged += this.MainWindow_StatusChanged;
                CUndoRedoManager.GetInstance().IsCanUndoRedoChanged += this.MainWindow_IsCanUndoRedoChanged;
                CData.GetInstance().ProjectDataChanged += this.MainWindow_ProjectDataChanged;
                // The initial title and command states are set here, because no status event has
                // fired yet.
                this.UpdateTitle();
                this.UpdateCommandStatus();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 進捗ダイアログを表示し、処理をUIスレッド以外で実行する(処理の終了でダイアログを閉じる)
        /// </summary>
        /// <param name="in_Work">処理</param>
        public void ShowProgressDlg(Action in_Work)
        {
            this.ShowProgressDlg(in_Work, this);
        }

        /// <summary>
        /// 進捗ダイアログを表示し、処理をUIスレッド以外で実行する(処理の終了でダイアログを閉じる)
        /// </summary>
        /// <param name="in_Work">処理</param>
        /// <param name="in_Owner">ダイアログの親ウィンドウ</param>
        public void ShowProgressDlg(Action in_Work, Window in_Owner)
        {
            Exception workException = null;

            try
            {
                Window progress = new Window();
                progress.Title = App.GetTitle();
                // A null owner falls back to this window, so the dialog is always centered on an
                // owner.
                progress.Owner = (in_Owner != null) ? in_Owner : this;
                progress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                progress.WindowStyle = WindowStyle.ToolWindow;
                progress.ResizeMode = ResizeMode.NoResize;
                progress.SizeToContent = SizeToContent.WidthAndHeight;
                progress.ShowInTaskbar = false;
                progress.Content = new StackPanel
                {
                    Margin = new Thickness(16),
                    Children =
                    {
                        new TextBlock { Text = "処理中です。しばらくお待ちください。", Margin = new Thickness(0, 0, 0, 8) },
                        new ProgressBar { IsIndeterminate = true, Width = 280, Height = 16 },
                    },
                };
                // 処理中は閉じさせない
                bool isFinished = false;
                // Both lambdas capture isFinished. The Closing handler cancels every close,
                // including the user's, until the worker's completion callback sets the flag on
                // the UI thread.
                progress.Closing += (s, e) => { e.Cancel = !isFinished; };

                Thread worker = new Thread(() =>
                {
                    try
                    {
                        // Any exception from the work is stored instead of escaping the thread,
                        // where it would be unhandled and would end the process.
                        in_Work();
                    }
                    catch (Exception ex)
                    {
                        workException = ex;
                    }
                    finally
                    {
                        // The close is posted to the dialog's dispatcher because the window may
                        // only be touched on its own thread. The finally block runs it after both
                        // success and failure.
                        progress.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            isFinished = true;
                            progress.Close();
                        }));
                    }
                });
                // The worker gets a single-threaded apartment and is marked as a background
                // thread, so it does not keep the process alive at exit.
                worker.SetApartmentState(ApartmentState.STA);
                worker.IsBackground = true;

                // Starting the worker from Loaded means the work only begins once the dialog has
                // loaded, so the posted close always targets a dialog that is already showing.
                progress.Loaded += (s, e) => worker.Start();
                this._Progress = progress;
                try
                {
                    // ShowDialog blocks this call in a nested message loop until the posted close
                    // runs, and the UI keeps processing messages while it waits.
                    progress.ShowDialog();
                }
                finally
                {
                    this._Progress = null;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            // 処理の例外はUIスレッドで発行する
            CMAException.ThrowException(workException);
        }

        /// <summary>
        /// 指定した要素以外をマスクする(マスクのクリックでキャンセル処理を呼び出す)
        /// </summary>
        /// <param name="in_ActiveElement">マスクしない要素</param>
        /// <param name="in_CancelAction">キャンセル処理</param>
        public void StartWindowMask(FrameworkElement in_ActiveElement, Action in_CancelAction)
        {
            try
            {
                // The mask covers the whole root panel. The active element's bounds are mapped
                // into root-panel coordinates and cut out with an Exclude combination, leaving a
                // hole the user can still click through.
                Rect windowRect = new Rect(0, 0, this.uiRootPanel.ActualWidth, this.uiRootPanel.ActualHeight);
                // TransformToAncestor throws InvalidOperationException if in_ActiveElement is not
                // inside uiRootPanel. The hole reflects the layout at call time and does not
                // follow later moves or resizes.
                Rect activeRect = in_ActiveElement.TransformToAncestor(this.uiRootPanel)
                                    .TransformBounds(new Rect(0, 0, in_ActiveElement.ActualWidth, in_ActiveElement.ActualHeight));

                this.uiWindowMask.Data = new CombinedGeometry(GeometryCombineMode.Exclude,
                                                              new RectangleGeometry(windowRect),
                                                              new RectangleGeometry(activeRect));
                // Only one cancel action is held, so a second StartWindowMask replaces the first
                // action.
                this._MaskCancelAction = in_CancelAction;
                this.uiWindowMask.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// マスクを解除する
        /// </summary>
        public void EndWindowMask()
        {
            try
            {
                this.uiWindowMask.Visibility = Visibility.Collapsed;
                this.uiWindowMask.Data = null;
                this._MaskCancelAction = null;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// アプリケーションメニューの補助領域に項目の説明を表示する
        /// </summary>
        /// <param name="in_Title">タイトル(nullで消去)</param>
        /// <param name="in_Description">説明</param>
        public void SetAppMenuAuxiliaryInfo(string in_Title, string in_Description)
        {
            try
            {
                // A null title or description is shown as an empty string, which clears that text.
                this.uiAppMenuAuxTitle.Text = in_Title ?? "";
                this.uiAppMenuAuxDescription.Text = in_Description ?? "";
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 停止キーの押下(非常停止)
        /// </summary>
        public void HockKeyBehavior_PreviewKeyDown(object in_sender, KeyEventArgs in_e)
        {
            try
            {
                // Only EMERGENCY_STOP_KEY acts, and only while online; all other keys, and the
                // stop key while offline, pass through unhandled.
                if (in_e.Key != EMERGENCY_STOP_KEY)
                {
                    return;
                }

                CFunctionManager manager = CFunctionManager.GetInstance();
                if (!manager.GetStatus(StatusValue.Online))
                {
                    return;
                }

                manager.EmergencyStop();
                // The key press is marked handled after the stop so it goes no further.
                in_e.Handled = true;

                // 停止キーの通知
                CConfig config = CData.GetInstance().Setting.Config;
                if (config.AnnounceStopKey)
                {
                    EmergencyStopMsgDlg dlg = new EmergencyStopMsgDlg();
                    dlg.Owner = this;
                    dlg.Title = App.GetTitle();
                    dlg.ShowDialog();
                    // Ticking the hide option turns AnnounceStopKey off in the shared config, so
                    // later stops skip this dialog.
                    if (dlg.IsHideMessage)
                    {
                        config.AnnounceStopKey = false;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// ウィンドウ設定を適用する
        /// </summary>
        private void ApplyWindowConfig()
        {
            CWindowConfig windowConfig = CData.GetInstance().Setting.WindowConfig;

            this.Height = windowConfig.MainWindowConfig.Height;
            this.Width = windowConfig.MainWindowConfig.Width;
            // Only the Max status maps to Maximized; any other stored status opens the window in
            // the normal state.
            this.WindowState = (windowConfig.MainWindowConfig.Status == WindowStatus.Max) ? WindowState.Maximized : WindowState.Normal;
            this.uiRibbon.IsMinimized = windowConfig.MainWindowConfig.RibbonMinimize;

            this._InfoAreaHeight = windowConfig.InfoAreaConfig.Height;
            // The stored height is also kept in _InfoAreaHeight so it can be restored when the
            // information area is expanded.
            this.uiInfoAreaRow.Height = new GridLength(this._InfoAreaHeight);
        }

        /// <summary>
        /// ウィンドウ設定を保存する
        /// </summary>
        private void StoreWindowConfig()
        {
            CWindowConfig windowConfig = CData.GetInstance().Setting.WindowConfig;

            windowConfig.MainWindowConfig.Status = (this.WindowState == WindowState.Maximized) ? WindowStatus.Max : WindowStatus.Normal;
            // RestoreBounds holds the normal-state size even while maximized, so the saved size is
            // the un-maximized one. When RestoreBounds is empty, the actual size is used instead.
            windowConfig.MainWindowConfig.Height = this.RestoreBounds.IsEmpty ? this.ActualHeight : this.RestoreBounds.Height;
            windowConfig.MainWindowConfig.Width = this.RestoreBounds.IsEmpty ? this.ActualWidth : this.RestoreBounds.Width;
            windowConfig.MainWindowConfig.RibbonMinimize = this.uiRibbon.IsMinimized;

            // The live row height is taken only while the area is expanded. When collapsed, the
            // row is Auto-sized, so the height remembered at collapse time is saved instead.
            if (this.uiInfoAreaExpander.IsExpanded)
            {
                this._InfoAreaHeight = this.uiInfoAreaRow.ActualHeight;
            }
            windowConfig.InfoAreaConfig.Height = this._InfoAreaHeight;
        }

        /// <summary>
        /// タイトルを更新する
        /// </summary>
        private void UpdateTitle()
        {
            this.Title = CFunctionManager.GetInstance().GetTitleWithProjectFile();
        }

        /// <summary>
        /// 状態変更時の処理
        /// </summary>
        private void MainWindow_StatusChanged(object in_Sender, int in_oldValue)
        {
            // Every status change triggers the same full refresh.
            this.UpdateWindow();
        }

        /// <summary>
        /// タイトル、リボンのチャート設定とコマンドの有効状態を更新する(状態・プロジェクトデータの変更時)
        /// </summary>
        private void UpdateWindow()
        {
            // When called from a thread other than the UI thread, the refresh is re-posted to the
            // dispatcher and runs later, because controls may only be touched on their own thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.UpdateWindow));
                return;
            }

            try
            {
                this.UpdateTitle();
                this.UpdateChartControls();
                this.UpdateCommandStatus();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// マスクのクリック(キャンセル)
        /// </summary>
        private void uiWindowMask_MouseDown(object in_sender, MouseButtonEventArgs in_e)
        {
            try
            {
                // The action is copied before EndWindowMask clears the field, and the mask is
                // removed first. This way the cancel code runs against an unmasked window and may
                // start a new mask.
                Action cancel = this._MaskCancelAction;
                this.EndWindowMask();
                if (cancel != null)
                {
                    cancel();
                }
                in_e.Handled = true;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 情報エリアを開いた
        /// </summary>
        private void uiInfoAreaExpander_Expanded(object in_sender, RoutedEventArgs in_e)
        {
            // The height remembered at collapse, or taken from the settings, is reapplied because
            // the collapsed row was set to Auto.
            this.uiInfoAreaRow.Height = new GridLength(this._InfoAreaHeight);
            this.uiInfoAreaSplitter.IsEnabled = true;
        }

        /// <summary>
        /// 情報エリアを閉じた
        /// </summary>
        private void uiInfoAreaExpander_Collapsed(object in_sender, RoutedEventArgs in_e)
        {
            // The current height is saved before the row goes to Auto, and the splitter is
            // disabled so the collapsed row cannot be dragged open.
            this._InfoAreaHeight = this.uiInfoAreaRow.ActualHeight;
            this.uiInfoAreaRow.Height = GridLength.Auto;
            this.uiInfoAreaSplitter.IsEnabled = false;
        }

        /// <summary>
        /// ウィンドウを閉じる(保存確認、ネットワークアダプタの復元、設定の保存、解放)
        /// </summary>
        private void MainWindow_Closing(object in_sender, CancelEventArgs in_e)
        {
            try
            {
                CFunctionManager manager = CFunctionManager.GetInstance();

                // If IsSaveProject returns true, the close is cancelled and nothing else runs.
                // IsRestoreNetworkAdapter works the same way, so settings are stored and resources
                // released only when both return false.
                if (manager.IsSaveProject())
                {
                    in_e.Cancel = true;
                    return;
                }

                if (manager.IsRestoreNetworkAdapter())
                {
                    in_e.Cancel = true;
                    return;
                }

                // Window settings are written into the shared setting object before
                // SaveApplicationInfo and Release are called.
                this.StoreWindowConfig();
                manager.SaveApplicationInfo(true);
                manager.Release();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        #endregion

        #region リボン

        /// <summary>
        /// 開いているプロジェクトのチャート定義(無ければnull)
        /// </summary>
        private CChartDef ChartDef
        {
            get
            {
                CProjectData projectData = CData.GetInstance().ProjectData;
                // The value is read afresh on every access, so it follows project switches; it is
                // null when no project is open.
                return (projectData != null) ? projectData.ChartDef : null;
            }
        }

        /// <summary>
        /// 状態に応じてコマンドの有効・無効を切り替える
        /// </summary>
        private void UpdateCommandStatus()
        {
            CFunctionManager manager = CFunctionManager.GetInstance();
            CUndoRedoManager undoRedo = CUndoRedoManager.GetInstance();
            // Two flags decide every enabled state. New, open, undo/redo, chart settings, target
            // axes, connect, PLC setting and check require being offline. Save, chart and
            // connection actions require an open project. Disconnect, operation, send-to-MA, hold
            // line and emergency stop require being online. Export, time scale, fit and overrides
            // need only an open project.
            bool isOpen = manager.GetStatus(StatusValue.ProjectOpen);
            bool isOnline = manager.GetStatus(StatusValue.Online);

            this.uiAppMenu_New.IsEnabled = !isOnline;
            this.uiAppMenu_Open.IsEnabled = !isOnline;
            this.uiAppMenu_Save.IsEnabled = isOpen && !isOnline;
            this.uiAppMenu_SaveAs.IsEnabled = isOpen && !isOnline;
            this.uiAppMenu_Export.IsEnabled = isOpen;

            this.uiUndo.IsEnabled = !isOnline && undoRedo.IsCanUndo;
            this.uiRedo.IsEnabled = !isOnline && undoRedo.IsCanRedo;

            this.uiTimeScale_10ms.IsEnabled = isOpen;
            this.uiTimeScale_100ms.IsEnabled = isOpen;
            this.uiTimeScale_1sec.IsEnabled = isOpen;
            this.uiFit.IsEnabled = isOpen;
            this.uiChartSettingGroup.IsEnabled = isOpen && !isOnline;
            this.uiTargetAxisGroup.IsEnabled = isOpen && !isOnline;
            this.uiHoldLineGroup.IsEnabled = isOnline;

            this.uiConnect.IsEnabled = isOpen && !isOnline;
            this.uiDisConnect.IsEnabled = isOnline;
            this.uiPLCConnectSet.IsEnabled = isOpen && !isOnline;
            this.uiCheck.IsEnabled = isOpen && !isOnline;
            this.uiOperationGroup.IsEnabled = isOnline;
            this.uiOverrideGroup.IsEnabled = isOpen;
            this.uiSendToMAGroup.IsEnabled = isOnline;
            this.uiEmergencyStop.IsEnabled = isOnline;
        }

        /// <summary>
        /// チャート定義の値をリボンに表示する
        /// </summary>
        private void UpdateChartControls()
        {
            CChartDef chartDef = this.ChartDef;
            // With no project the ribbon keeps its previous values; only the enabled states
            // change.
            if (chartDef == null)
            {
                return;
            }

            this.uiTimeScale_10ms.IsChecked = (chartDef.TimeScale == TimeScales.ms_10);
            this.uiTimeScale_100ms.IsChecked = (chartDef.TimeScale == TimeScales.ms_100);
            this.uiTimeScale_1sec.IsChecked = (chartDef.TimeScale == TimeScales.sec_1);
            this.uiFit.IsChecked = chartDef.IsFit;
            // A repeat type other than Count shows 0, which is the same value ApplyRepeatCount
            // turns back into Forever.
            this.uiRepeatCount.Text = (chartDef.ChartRepeatType == ChartRepeatTypes.Count) ? chartDef.ChartRepeatCount.ToString() : "0";
            foreach (RibbonCheckBox check in new RibbonCheckBox[] { this.uiTargetAxis1, this.uiTargetAxis2, this.uiTargetAxis3, this.uiTargetAxis4 })
            {
                // Each check box's Tag holds its axis number as a string. The box is ticked only
                // when TargetAxis has an entry with that number and IsTarget set.
                int no = int.Parse((string)check.Tag);
                check.IsChecked = chartDef.TargetAxis.Exists(item => item.No == no && item.IsTarget);
            }
            this.uiOverride_100.IsChecked = (chartDef.OverRide == OverRides.Percent_100);
            this.uiOverride_50.IsChecked = (chartDef.OverRide == OverRides.Percent_50);
            this.uiOverride_25.IsChecked = (chartDef.OverRide == OverRides.Percent_25);
        }

        /// <summary>
        /// 時間を入力する(キャンセル時はnull)
        /// </summary>
        private decimal? InputTime(string in_Title, decimal in_dcValue)
        {
            TimeInputDlg dlg = new TimeInputDlg();
            dlg.Owner = this;
            dlg.Title = in_Title;
            dlg.Value = in_dcValue;
            // ShowDialog returns bool?, so anything other than true, including a close without OK,
            // counts as cancel and returns null.
            if (dlg.ShowDialog() != true)
            {
                return null;
            }
            return dlg.Value;
        }

        /// <summary>
        /// アンドゥ・リドゥ可否の変更
        /// </summary>
        private void MainWindow_IsCanUndoRedoChanged(Boolean in_bIsCanUndo, Boolean in_bIsCanRedo)
        {
            this.UpdateCommandStatus();
        }

        /// <summary>
        /// プロジェクトデータの変更
        /// </summary>
        private void MainWindow_ProjectDataChanged(Object in_sender, CProjectData in_PrjData)
        {
            this.UpdateWindow();
        }

        /// <summary>
        /// 新規作成
        /// </summary>
        private void uiAppMenu_New_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager manager = CFunctionManager.GetInstance();
            // As on close, a true result from IsSaveProject stops the action before any file
            // dialog opens.
            if (manager.IsSaveProject())
            {
                return;
            }
            string file = manager.SaveAsFile(YeResource.GetString("DLG_SAVE_TITLE"), YeResource.GetString("DLG_PRJFILE_FILTER"),
                                             "", ".mawx", CData.GetInstance().Setting.Config.ProjectRefDirectory);
            // An empty path creates nothing; otherwise the new project uses the manager's current
            // ModelId.
            if (file.Length > 0)
            {
                manager.NewProjectFile(manager.ModelId, file);
            }
        }

        /// <summary>
        /// 開く
        /// </summary>
        private void uiAppMenu_Open_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager manager = CFunctionManager.GetInstance();
            if (manager.IsSaveProject())
            {
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = YeResource.GetString("DLG_PRJFILE_FILTER");
            dlg.InitialDirectory = CData.GetInstance().Setting.Config.ProjectRefDirectory;
            if (dlg.ShowDialog(this) == true)
            {
                manager.OpenProjectFile(dlg.FileName);
            }
        }

        /// <summary>
        /// 上書き保存
        /// </summary>
        private void uiAppMenu_Save_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager manager = CFunctionManager.GetInstance();
            // The title is refreshed here directly after saving to the current ProjectFilePath.
            manager.SaveProjectFile(manager.ProjectFilePath);
            this.UpdateTitle();
        }

        /// <summary>
        /// 名前を付けて保存
        /// </summary>
        private void uiAppMenu_SaveAs_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().SaveProjectFile();
            this.UpdateTitle();
        }

        /// <summary>
        /// チャートデータのエクスポート
        /// </summary>
        private void uiAppMenu_Export_Click(object in_sender, RoutedEventArgs in_e)
        {
            CConfig config = CData.GetInstance().Setting.Config;
            string file = CFunctionManager.GetInstance().SaveAsFile(this.uiAppMenu_Export.Header.ToString(), EXPORT_FILTER,
                                                                    "", ".txt", config.ExportRefDirectory);
            if (file.Length > 0)
            {
                // The chosen file's folder becomes the starting folder for the next export.
                config.ExportRefDirectory = System.IO.Path.GetDirectoryName(file);
                CFunctionManager.GetInstance().ExportChartData(file);
            }
        }

        /// <summary>
        /// 設定
        /// </summary>
        private void uiAppMenu_Config_Click(object in_sender, RoutedEventArgs in_e)
        {
            ConfigDlg dlg = new ConfigDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// バージョン情報
        /// </summary>
        private void uiAppMenu_Version_Click(object in_sender, RoutedEventArgs in_e)
        {
            SplashWindow dlg = new SplashWindow(SplashWindow.ModeType.Version);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void uiAppMenu_Exit_Click(object in_sender, RoutedEventArgs in_e)
        {
            this.Close();
        }

        /// <summary>
        /// 元に戻す
        /// </summary>
        private void uiUndo_Click(object in_sender, RoutedEventArgs in_e)
        {
            CUndoRedoManager.GetInstance().Undo();
        }

        /// <summary>
        /// やり直し
        /// </summary>
        private void uiRedo_Click(object in_sender, RoutedEventArgs in_e)
        {
            CUndoRedoManager.GetInstance().Redo();
        }

        /// <summary>
        /// 時間スケールの変更
        /// </summary>
        private void uiTimeScale_Click(object in_sender, RoutedEventArgs in_e)
        {
            TimeScales scale = (in_sender == this.uiTimeScale_10ms) ? TimeScales.ms_10
                             : (in_sender == this.uiTimeScale_100ms) ? TimeScales.ms_100 : TimeScales.sec_1;
            // Only the time scale changes, and the current ViewScale is passed back unchanged. Any
            // sender other than the 10 ms and 100 ms buttons selects 1 s.
            this.ChartDef.SetScales(scale, this.ChartDef.ViewScale);
        }

        /// <summary>
        /// 全体表示(チャート幅固定)の切り替え
        /// </summary>
        private void uiFit_Click(object in_sender, RoutedEventArgs in_e)
        {
            // IsChecked is bool?, so an indeterminate state counts as off.
            this.ChartDef.SetIsFit(this.uiFit.IsChecked == true);
        }

        /// <summary>
        /// チャート周期補正時間の変更(元に戻す対象)
        /// </summary>
        private void uiChartCycleOffset_Click(object in_sender, RoutedEventArgs in_e)
        {
            decimal befOffset = this.ChartDef.ChartCycleOffset;
            decimal? aftOffset = this.InputTime(this.uiChartCycleOffset.Label, befOffset);
            // A cancelled dialog or an unchanged value registers nothing. Otherwise, the before
            // and after values are registered as a command with the undo/redo manager, unlike the
            // other chart settings here, which are set on ChartDef directly.
            if (aftOffset.HasValue && aftOffset.Value != befOffset)
            {
                CChartModifyChartCycleOffset command = new CChartModifyChartCycleOffset();
                command.BefOffset = befOffset;
                command.AftOffset = aftOffset.Value;
                CUndoRedoManager.GetInstance().Regist(command);
            }
        }

        /// <summary>
        /// 指令タイムアウト時間の変更
        /// </summary>
        private void uiCommandTimeOut_Click(object in_sender, RoutedEventArgs in_e)
        {
            decimal? timeOut = this.InputTime(this.uiCommandTimeOut.Label, this.ChartDef.CommandTimeOut);
            if (timeOut.HasValue)
            {
                this.ChartDef.SetCommandTimeOut(timeOut.Value);
            }
        }

        /// <summary>
        /// 繰り返し回数の確定(Enter)
        /// </summary>
        private void uiRepeatCount_KeyDown(object in_sender, KeyEventArgs in_e)
        {
            if (in_e.Key == Key.Enter)
            {
                // Other keys are ignored; leaving the box also applies the value through
                // LostFocus.
                this.ApplyRepeatCount();
            }
        }

        /// <summary>
        /// 繰り返し回数の確定(フォーカス喪失)
        /// </summary>
        private void uiRepeatCount_LostFocus(object in_sender, RoutedEventArgs in_e)
        {
            this.ApplyRepeatCount();
        }

        /// <summary>
        /// 繰り返し回数を設定する(0は無限繰り返し)
        /// </summary>
        private void ApplyRepeatCount()
        {
            CChartDef chartDef = this.ChartDef;
            UInt32 count;
            if (chartDef == null)
            {
                return;
            }
            // UInt32.TryParse rejects blanks, negatives, decimals and values above 4294967295. On
            // failure a warning is shown and UpdateChartControls puts the stored count back into
            // the box.
            if (!UInt32.TryParse(this.uiRepeatCount.Text, out count))
            {
                MessageBox.Show(this, YeResource.GetString("MESSAGE_INVALID_VALUE"), App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                this.UpdateChartControls();
                return;
            }
            // For example, "3" sets Count with 3, while "0" sets Forever, and the count 0 is
            // passed along as well.
            chartDef.SetChartRepeatCount((count > 0) ? ChartRepeatTypes.Count : ChartRepeatTypes.Forever, count);
        }

        /// <summary>
        /// 対象軸の切り替え
        /// </summary>
        private void uiTargetAxis_Click(object in_sender, RoutedEventArgs in_e)
        {
            RibbonCheckBox check = (RibbonCheckBox)in_sender;
            CTargetAxis target = new CTargetAxis();
            // Only the clicked axis is sent, with its number taken from the Tag string and its new
            // checked state.
            target.No = int.Parse((string)check.Tag);
            target.IsTarget = (check.IsChecked == true);
            this.ChartDef.SetTargetAxis(target);
        }

        /// <summary>
        /// ホールドラインの追加
        /// </summary>
        private void uiHoldLine_Add_Click(object in_sender, RoutedEventArgs in_e)
        {
            decimal? holdTime = this.InputTime(this.uiHoldLineGroup.Header.ToString(), 0);
            if (holdTime.HasValue)
            {
                this.ChartDef.AddHoldTime(holdTime.Value);
                // Every hold-line edit here is followed by SetHoldLineToMA.
                CFunctionManager.GetInstance().SetHoldLineToMA();
            }
        }

        /// <summary>
        /// ホールドラインの変更
        /// </summary>
        private void uiHoldLine_Modify_Click(object in_sender, RoutedEventArgs in_e)
        {
            if (this.ChartDef.HoldTimes.Count <= 0)
            {
                return;
            }
            // Modify and remove act only on the first hold time, at index 0, and do nothing when
            // the list is empty; modify also skips an unchanged value.
            decimal? holdTime = this.InputTime(this.uiHoldLineGroup.Header.ToString(), this.ChartDef.HoldTimes[0]);
            if (holdTime.HasValue && holdTime.Value != this.ChartDef.HoldTimes[0])
            {
                this.ChartDef.ModifyHoldTime(0, holdTime.Value);
                CFunctionManager.GetInstance().SetHoldLineToMA();
            }
        }

        /// <summary>
        /// ホールドラインの削除
        /// </summary>
        private void uiHoldLine_Remove_Click(object in_sender, RoutedEventArgs in_e)
        {
            if (this.ChartDef.HoldTimes.Count <= 0)
            {
                return;
            }
            this.ChartDef.RemoveHoldTime(0);
            CFunctionManager.GetInstance().SetHoldLineToMA();
        }

        /// <summary>
        /// 接続(接続設定ダイアログ)
        /// </summary>
        private void uiConnect_Click(object in_sender, RoutedEventArgs in_e)
        {
            // Connect receives -1 here, while history items pass their index in ConnectHistory.
            CFunctionManager.GetInstance().Connect(-1);
        }

        /// <summary>
        /// 接続のドロップダウン: プロジェクトの接続履歴(MAのIPアドレス)を並べる
        /// </summary>
        private void uiConnect_DropDownOpened(object in_sender, EventArgs in_e)
        {
            // The menu is rebuilt from the project's history each time it opens, so it reflects
            // the latest list; with no project it stays empty.
            this.uiConnect.Items.Clear();
            CProjectData prj = CData.GetInstance().ProjectData;
            if (prj == null)
            {
                return;
            }
            List<CConnectionHistory> history = prj.CommunicationSetting.ConnectSetting.ConnectHistory;
            for (int index = 0; index < history.Count; index++)
            {
                RibbonMenuItem item = new RibbonMenuItem();
                item.Header = history[index].MA_IPAddress;
                // The Tag stores the history index that uiConnectHistory_Click passes to Connect.
                item.Tag = index;
                item.Click += this.uiConnectHistory_Click;
                this.uiConnect.Items.Add(item);
            }
        }

        /// <summary>
        /// 接続履歴から接続
        /// </summary>
        private void uiConnectHistory_Click(object in_sender, RoutedEventArgs in_e)
        {
            // The event is marked handled so the item's routed Click goes no further up the
            // element tree.
            in_e.Handled = true;
            CFunctionManager.GetInstance().Connect((int)((RibbonMenuItem)in_sender).Tag);
        }

        /// <summary>
        /// 切断
        /// </summary>
        private void uiDisConnect_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().DisConnect();
        }

        /// <summary>
        /// PLC接続設定
        /// </summary>
        private void uiPLCConnectSet_Click(object in_sender, RoutedEventArgs in_e)
        {
            PLCConnectSetDlg dlg = new PLCConnectSetDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// チェック
        /// </summary>
        private void uiCheck_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().Check();
        }

        /// <summary>
        /// 起動・保持・リセット要求
        /// </summary>
        private void uiMainSignal_Click(object in_sender, RoutedEventArgs in_e)
        {
            // The button's Tag string names the signal; the toggle and launcher handlers read
            // their Tag the same way.
            CFunctionManager.GetInstance().SetMainSignal_On((string)((FrameworkElement)in_sender).Tag);
        }

        /// <summary>
        /// 全軸サーボON・全軸原点復帰・JOG/STEPモード要求のON/OFF
        /// </summary>
        private void uiMainSignalOnOrOff_Click(object in_sender, RoutedEventArgs in_e)
        {
            RibbonToggleButton button = (RibbonToggleButton)in_sender;
            // The toggle's checked state after the click chooses between on and off.
            CFunctionManager.GetInstance().SetMainSignal_OnOrOff((string)button.Tag, button.IsChecked == true);
        }

        /// <summary>
        /// オーバーライドの変更(オンライン中はMAへ送信)
        /// </summary>
        private void uiOverride_Click(object in_sender, RoutedEventArgs in_e)
        {
            OverRides overRide = (in_sender == this.uiOverride_50) ? OverRides.Percent_50
                               : (in_sender == this.uiOverride_25) ? OverRides.Percent_25 : OverRides.Percent_100;
            // The chart definition is updated first, then SetOverride_On is called with the same
            // value. Any sender other than the 50 % and 25 % buttons selects 100 %.
            this.ChartDef.SetOverride(overRide);
            CFunctionManager.GetInstance().SetOverride_On(overRide);
        }

        /// <summary>
        /// チャートループをMAへ送信
        /// </summary>
        private void uiChartLoopToMA_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().SetChartLoopToMA();
        }

        /// <summary>
        /// エンドラインをMAへ送信
        /// </summary>
        private void uiEndLineToMA_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().SetEndLineToMA();
        }

        /// <summary>
        /// 非常停止
        /// </summary>
        private void uiEmergencyStop_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().EmergencyStop();
        }

        /// <summary>
        /// マニュアル・アラーム一覧・SigmaWin+の起動
        /// </summary>
        private void uiLauncher_Click(object in_sender, RoutedEventArgs in_e)
        {
            CFunctionManager.GetInstance().Launcher((string)((FrameworkElement)in_sender).Tag);
        }

        #endregion
    }
}
