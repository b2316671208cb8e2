/*
 * Reads strings from the YeResource resources through one shared ResourceManager, using the
 * current UI culture. CONFIG and any other key go through GetString, which returns null for an
 * unknown key.
 */
using System;
using System.Resources;

using MAWorks.Function.Common;

namespace MAWorks.Resources
{
	/// <summary>
	/// 文字列リソース(YeResource.resx)へのアクセスクラス
	/// </summary>
	public static class YeResource
	{
		#region フィールド
		/// <summary>
		/// リソースマネージャ
		/// </summary>
		private static readonly ResourceManager _ResourceManager =
			new ResourceManager("MAWorks.Resources.YeResource", typeof(YeResource).Assembly);
		#endregion

		#region プロパティ
		/// <summary>
		/// 設定ダイアログのタイトル
		/// </summary>
		public static String CONFIG
		{
			get { return GetString("CONFIG"); }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// キーに対応する文字列をリソースから取得する
		/// </summary>
		/// <param name="in_strKey">リソースキー</param>
		/// <returns>文字列(キーが無い場合はnull)</returns>
		public static String GetString(String in_strKey)
		{
			// If the lookup throws and ThrowException returns, this null is what the caller gets.
			String strRet = null;

			try
			{
				strRet = _ResourceManager.GetString(in_strKey);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}

			return strRet;
		}
		#endregion
	}
}
