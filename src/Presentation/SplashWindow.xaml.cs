/*
 * Shows one window in one of two modes chosen at construction. In splash mode it is topmost and
 * screen-centered, with the version area hidden. In version mode it is centered on its owner,
 * fills three lines from resource format strings and the function manager's version data, and
 * closes on a click over its mask. CloseSplash queues the close onto the window's dispatcher, so
 * it can be called from another thread.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Resources;
using MAWorks.Data;

namespace MAWorks.Presentation
{
    /// <summary>
    /// SplashWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// スプラッシュ(全画面)表示か、バージョン表示(してるときに表示)かを
        /// 区別するためのモードだが、知ってる人が明示的に
        /// コンストラクタ指定する以外のケースを想定していない。
        /// (なので、あんまり特徴的でない変数名になってしまった。残念。)
        /// </summary>
        private ModeType Mode;

        /// <summary>
        /// モード
        /// </summary>
        public enum ModeType
        {
            Splash,
            Version
        }

        /// <summary>
        /// 使用禁止
        /// </summary>
        private SplashWindow()
            : this(ModeType.Version)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SplashWindow(ModeType in_mode)
        {
            InitializeComponent();
            Mode = in_mode;
            // Each of the two modes sets Topmost, the startup location and the close-mask
            // visibility together.
            switch (Mode)
            {
                case ModeType.Splash:
                    // スプラッシュ
                    uiVerArea.Visibility = Visibility.Collapsed;
                    this.Topmost = true;
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // With the mask collapsed the splash is not dismissed by clicking, so it is
                    // closed through CloseSplash instead.
                    this.uiCloseMask.Visibility = Visibility.Collapsed;
                    break;

                case ModeType.Version:
                    // (右クリック)バージョン表示
                    string in_cmPlatForm_Version = "";
                    string in_cmPlatForm_Model = "";
                    string in_maFormM_Version = "";
                    string in_maFormM_Model = "";
                    // The four strings start empty because ref arguments must be definitely
                    // assigned. After the call fills them, the first two go into
                    // SPLASH_VERFMT_CMPLATFORM and the last two into SPLASH_VERFMT_MAFORM.
                    CFunctionManager.GetInstance().GetCmPlatForm_MAVersioninfo(
                        ref in_cmPlatForm_Version, ref in_cmPlatForm_Model,
                        ref in_maFormM_Version, ref in_maFormM_Model
                    );

                    // アプリ情報の表示
                    uiVer1.Text = String.Format(YeResource.GetString("TITILE_APP_FORMAT"), App.GetVersion(true));

                    // cmPlatForm情報の表示
                    uiVer2.Text = String.Format(YeResource.GetString("SPLASH_VERFMT_CMPLATFORM"), in_cmPlatForm_Version, in_cmPlatForm_Model);

                    // maForm情報の表示
                    uiVer3.Text = String.Format(YeResource.GetString("SPLASH_VERFMT_MAFORM"), in_maFormM_Version, in_maFormM_Model);

                    this.Topmost = false;
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    this.uiCloseMask.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 不要になった時点で呼び出す
        /// </summary>
        public void CloseSplash()
        {
            // BeginInvoke returns at once, and the close runs later on the window's own thread.
            this.Dispatcher.BeginInvoke(new Action(this._CloseSplash));
        }

        /// <summary>
        /// 不要になった時点で呼び出す
        /// </summary>
        private void _CloseSplash()
        {
            // The one-second Sleep runs on the dispatcher thread, so the window stays up and that
            // thread is held for that second before Close.
            Thread.Sleep(1000);
            this.Close();
        }

        /// <summary>
        /// 全面的に閉じるボタンをクリック
        /// </summary>
        private void uiCloseMask_MouseLeftButtonUp(object in_sender, MouseButtonEventArgs in_e)
        {
            this.Close();
        }

    } // public partial class SplashWindow : Window
} // namespace MAWorks.Presentation
