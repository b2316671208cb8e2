/*
 * Instant I/O signal switch on a chart; beyond the shared drive data it carries only the working
 * ON/OFF flag.
 */
using System;

using MAWorks.Function.Common;

namespace MAWorks.Data
{
	/// <summary>
	/// 入出力ﾕﾆｯﾄの信号切替ﾃﾞｰﾀ(開始時刻＝終了時刻の瞬時ﾃﾞｰﾀ)
	/// </summary>
	public class CSignalData : CDriveDataBase
	{
		#region 公開プロパティー
		/// <summary> (作業用)切替後の信号状態(true:ON) (転送ﾃﾞｰﾀ作成時に使用) </summary>
		public Boolean wk_IsON { get; set; }
		#endregion 公開プロパティー

		#region コンストラクタ
		/// <summary>
		/// ﾃﾞｰﾀの初期化
		/// </summary>
		public CSignalData()
		{
			this.wk_IsON = false;
		}
		#endregion コンストラクタ

		#region 公開メソッド
		/// <summary>
		/// 複製の作成
		/// </summary>
		/// <returns>複製</returns>
		public override CDriveDataBase Clone()
		{
			CSignalData oClone = null;
			try
			{
				oClone = new CSignalData();
				// The base default copies links, so the clone gets cloned links; wk_IsON is set
				// separately because the base does not know it.
				oClone.CopyDriveDataBaseInfo(this);
				oClone.wk_IsON = this.wk_IsON;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oClone;
		}
		#endregion 公開メソッド
	}
}
