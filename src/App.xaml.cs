/*
 * Starts the application behind a splash window. The function manager reads application info and
 * starts the communication platform with a 30-second limit, and only after that does the main
 * window replace the splash. A failure on that path ends in an error box and shutdown. An
 * exception left unhandled later on the UI dispatcher only shows the box.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Presentation;
using MAWorks.Resources;

namespace MAWorks
{
	/// <summary>
	/// MAWorks アプリケーション
	/// </summary>
	public partial class App : Application
	{
		#region Constants

		/// <summary>
		/// 通信プラットフォーム起動のタイムアウト(ms)
		/// </summary>
		private const Int32 CMPLATFORM_STARTUP_TIMEOUT = 30000;

		#endregion

		#region Public Methods

		/// <summary>
		/// アプリケーションのタイトルを取得する
		/// </summary>
		/// <returns>タイトル</returns>
		public static String GetTitle()
		{
			return "MAWorks";
		}

		/// <summary>
		/// アプリケーションのバージョンを取得する
		/// </summary>
		/// <param name="in_IsDisplay">true:表示用の形式 false:4桁のアセンブリバージョン</param>
		/// <returns>バージョン</returns>
		public static String GetVersion(Boolean in_IsDisplay)
		{
			Version ver = Assembly.GetExecutingAssembly().GetName().Version;
			if (in_IsDisplay)
			{
				return String.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
			}
			return ver.ToString(4);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// 起動処理
		/// </summary>
		protected override void OnStartup(StartupEventArgs in_e)
		{
			SplashWindow splash = null;

			base.OnStartup(in_e);
			this.DispatcherUnhandledException += this.App_DispatcherUnhandledException;
			// Shutdown is explicit while only the splash is open, so closing the splash cannot end
			// the application before the main window exists.
			this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

			try
			{
				// スプラッシュ表示
				splash = new SplashWindow(SplashWindow.ModeType.Splash);
				splash.Show();

				// 機能管理をUIスレッドで生成し、アプリケーション情報を読み込む
				CFunctionManager manager = CFunctionManager.GetInstance();
				manager.ReadApplicationInfo();

				// 通信プラットフォーム起動
				MAWErrorCode ret = manager.StartUpComminucationPlatform(CMPLATFORM_STARTUP_TIMEOUT);
				// A non-OK code goes to ThrowMAException; if that throws, the catch below reports
				// it and shuts down.
				if (ret != MAWErrorCode.OK)
				{
					CMAException.ThrowMAException(ret);
				}

				// メインウィンドウ表示
				MainWindow window = new MainWindow();
				this.MainWindow = window;
				// From here on, closing the main window ends the application. MainWindow is
				// assigned first so this mode has a window to watch.
				this.ShutdownMode = ShutdownMode.OnMainWindowClose;
				window.Show();

				splash.CloseSplash();
			}
			catch (Exception ex)
			{
				App.ShowExceptionMessage(ex);
				if (splash != null)
				{
					splash.Close();
				}
				// The explicit shutdown is needed because OnExplicitShutdown is still in effect
				// when the failure comes before the main window is set up.
				this.Shutdown();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// 処理されなかった例外のメッセージを表示する
		/// </summary>
		private void App_DispatcherUnhandledException(object in_sender, DispatcherUnhandledExceptionEventArgs in_e)
		{
			App.ShowExceptionMessage(in_e.Exception);
			// Marking the exception handled keeps the application running after the message.
			in_e.Handled = true;
		}

		/// <summary>
		/// 例外のメッセージを表示する(CMAExceptionはユーザ向けの文言を持つ)
		/// </summary>
		private static void ShowExceptionMessage(Exception in_ex)
		{
			String message = in_ex.Message;
			CMAException maex = in_ex as CMAException;
			// Only a CMAException with an empty Message gets the resource text, formatted with its
			// error code as an unsigned number. Any other exception shows its own Message.
			if (maex != null && String.IsNullOrEmpty(message))
			{
				message = String.Format(YeResource.GetString("MESSAGE_SYSTEMFAIL"), (uint)maex.ErrorCode);
			}
			MessageBox.Show(message, App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Error);
		}

		#endregion
	}
}
