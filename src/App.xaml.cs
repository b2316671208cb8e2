using System;
using System.Reflection;
using System.Windows;

namespace MAWorks
{
	/// <summary>
	/// MAWorks アプリケーション
	/// </summary>
	public partial class App : Application
	{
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
	}
}
