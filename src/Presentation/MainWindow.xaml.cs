namespace MAWorks.Presentation
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Input;
    using System.Windows.Media;

    using MAWorks.Data;
    using MAWorks.Function;
    using MAWorks.Function.Common;
    using MAWorks.Function.Define;
    using MAWorks.Presentation.MainArea.Dialogs;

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
                this.ApplyWindowConfig();

                CFunctionManager.GetInstance().StatusChanged += this.MainWindow_StatusChanged;
                this.UpdateTitle();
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
                progress.Closing += (s, e) => { e.Cancel = !isFinished; };

                Thread worker = new Thread(() =>
                {
                    try
                    {
                        in_Work();
                    }
                    catch (Exception ex)
                    {
                        workException = ex;
                    }
                    finally
                    {
                        progress.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            isFinished = true;
                            progress.Close();
                        }));
                    }
                });
                worker.SetApartmentState(ApartmentState.STA);
                worker.IsBackground = true;

                progress.Loaded += (s, e) => worker.Start();
                this._Progress = progress;
                try
                {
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
                Rect windowRect = new Rect(0, 0, this.uiRootPanel.ActualWidth, this.uiRootPanel.ActualHeight);
                Rect activeRect = in_ActiveElement.TransformToAncestor(this.uiRootPanel)
                                    .TransformBounds(new Rect(0, 0, in_ActiveElement.ActualWidth, in_ActiveElement.ActualHeight));

                this.uiWindowMask.Data = new CombinedGeometry(GeometryCombineMode.Exclude,
                                                              new RectangleGeometry(windowRect),
                                                              new RectangleGeometry(activeRect));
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
                in_e.Handled = true;

                // 停止キーの通知
                CConfig config = CData.GetInstance().Setting.Config;
                if (config.AnnounceStopKey)
                {
                    EmergencyStopMsgDlg dlg = new EmergencyStopMsgDlg();
                    dlg.Owner = this;
                    dlg.Title = App.GetTitle();
                    dlg.ShowDialog();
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
            this.WindowState = (windowConfig.MainWindowConfig.Status == WindowStatus.Max) ? WindowState.Maximized : WindowState.Normal;
            this.uiRibbon.IsMinimized = windowConfig.MainWindowConfig.RibbonMinimize;

            this._InfoAreaHeight = windowConfig.InfoAreaConfig.Height;
            this.uiInfoAreaRow.Height = new GridLength(this._InfoAreaHeight);
        }

        /// <summary>
        /// ウィンドウ設定を保存する
        /// </summary>
        private void StoreWindowConfig()
        {
            CWindowConfig windowConfig = CData.GetInstance().Setting.WindowConfig;

            windowConfig.MainWindowConfig.Status = (this.WindowState == WindowState.Maximized) ? WindowStatus.Max : WindowStatus.Normal;
            windowConfig.MainWindowConfig.Height = this.RestoreBounds.IsEmpty ? this.ActualHeight : this.RestoreBounds.Height;
            windowConfig.MainWindowConfig.Width = this.RestoreBounds.IsEmpty ? this.ActualWidth : this.RestoreBounds.Width;
            windowConfig.MainWindowConfig.RibbonMinimize = this.uiRibbon.IsMinimized;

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
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => this.MainWindow_StatusChanged(in_Sender, in_oldValue)));
                return;
            }

            try
            {
                this.UpdateTitle();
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
            this.uiInfoAreaRow.Height = new GridLength(this._InfoAreaHeight);
            this.uiInfoAreaSplitter.IsEnabled = true;
        }

        /// <summary>
        /// 情報エリアを閉じた
        /// </summary>
        private void uiInfoAreaExpander_Collapsed(object in_sender, RoutedEventArgs in_e)
        {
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
    }
}
