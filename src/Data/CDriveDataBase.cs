/*
 * Base for timed items on a chart page, both move commands and signal switches. Each has a start
 * and end time in seconds, comments, and link source and destination data. The static helpers
 * search a drive list by time by scanning every item, so they do not need the list to be sorted.
 * CompareTo orders items by start time for sorting. Derived classes implement Clone and reuse
 * CopyDriveDataBaseInfo for the shared part.
 */
using System;
using System.Collections.Generic;

using MAWorks.Function.Common;

namespace MAWorks.Data
{
	/// <summary>
	/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ(ｻｰﾎﾞ指令、I/O信号)の基底クラス
	/// </summary>
	public abstract class CDriveDataBase : IComparable<CDriveDataBase>
	{
		#region 公開プロパティー
		/// <summary> 開始時刻[秒] </summary>
		public Decimal StartTime { get; set; }
		/// <summary> 終了時刻[秒] </summary>
		public Decimal EndTime { get; set; }
		/// <summary> ｺﾒﾝﾄ(ﾀｲﾄﾙ) </summary>
		public String CommentTitle { get; set; }
		/// <summary> ｺﾒﾝﾄ(詳細) </summary>
		public String CommentDetail { get; set; }
		/// <summary> ﾘﾝｸ元情報(ﾘﾝｸ元が無い場合はnull) </summary>
		public CLinkCommandData LinkSrcData { get; set; }
		/// <summary> ﾘﾝｸ先情報一覧 </summary>
		public List<CLinkCommandData> LinkDstDataList { get; set; }
		/// <summary> (作業用)ｲﾍﾞﾝﾄ番号(転送ﾃﾞｰﾀ作成時に使用) </summary>
		public Int32 wk_EventIndex { get; set; }
		#endregion 公開プロパティー

		#region コンストラクタ
		/// <summary>
		/// ﾃﾞｰﾀの初期化
		/// </summary>
		protected CDriveDataBase()
		{
			this.StartTime = 0;
			this.EndTime = 0;
			this.CommentTitle = "";
			this.CommentDetail = "";
			this.LinkSrcData = null;
			// Starts as an empty list, not null, so the loops in CopyDriveDataBaseInfo can iterate
			// it.
			this.LinkDstDataList = new List<CLinkCommandData>();
			this.wk_EventIndex = 0;
		}
		#endregion コンストラクタ

		#region 公開メソッド
		/// <summary>
		/// 複製の作成
		/// </summary>
		/// <returns>複製</returns>
		public abstract CDriveDataBase Clone();

		/// <summary>
		/// 開始時刻を変更する(終了時刻等も同じだけ移動する)
		/// </summary>
		/// <param name="in_dcStartTime">変更後の開始時刻[秒]</param>
		/// <param name="in_bAdjust">true:開始時刻をﾁｬｰﾄの最小単位(0.01秒)に丸める</param>
		public virtual void UpdateStartTime(Decimal in_dcStartTime, Boolean in_bAdjust = true)
		{
			try
			{
				if (in_bAdjust)
				{
					// With in_bAdjust, the requested start is first passed through
					// CCommon.GetNearbyNum with the 0.01 s chart resolution.
					in_dcStartTime = CCommon.GetNearbyNum(in_dcStartTime, CDriveDataBase.Time_Resolution);
				}
				// The delta from the old start is also applied to EndTime, so the duration is
				// kept: start 1.00, end 1.50 and new start 2.00 give end 2.50.
				Decimal dcMovement = in_dcStartTime - this.StartTime;
				this.StartTime = in_dcStartTime;
				this.EndTime += dcMovement;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 開始時刻による比較(ﾄﾞﾗｲﾌﾞ一覧のｿｰﾄに使用)
		/// </summary>
		/// <param name="in_Other">比較対象</param>
		/// <returns>負:自ﾃﾞｰﾀが前、0:同時刻、正:自ﾃﾞｰﾀが後</returns>
		public Int32 CompareTo(CDriveDataBase in_Other)
		{
			Int32 nRet = 0;
			try
			{
				// Only StartTime counts; items that start together compare as 0 whatever their end
				// time or type.
				nRet = this.StartTime.CompareTo(in_Other.StartTime);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return nRet;
		}
		#endregion 公開メソッド

		#region 静的メソッド
		/// <summary>
		/// 指定開始時刻のﾄﾞﾗｲﾌﾞﾃﾞｰﾀを取得
		/// </summary>
		/// <param name="in_DriveList">ﾄﾞﾗｲﾌﾞ一覧</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞの開始時刻</param>
		/// <returns>ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ(見つからない場合はnull)</returns>
		public static CDriveDataBase GetDriveData(List<CDriveDataBase> in_DriveList, Decimal in_dcStartTime)
		{
			CDriveDataBase oDriveData = null;
			try
			{
				foreach (CDriveDataBase item in in_DriveList)
				{
					// Exact decimal match on start time, and the first match in list order wins;
					// null if none matches.
					if (item.StartTime == in_dcStartTime)
					{
						oDriveData = item;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oDriveData;
		}

		/// <summary>
		/// 指定時刻の直後のﾄﾞﾗｲﾌﾞﾃﾞｰﾀを取得
		/// </summary>
		/// <param name="in_DriveList">ﾄﾞﾗｲﾌﾞ一覧</param>
		/// <param name="in_dcTime">時刻</param>
		/// <param name="in_bExcludeEqual">true:指定時刻に開始するﾄﾞﾗｲﾌﾞを含めない</param>
		/// <returns>開始時刻が指定時刻以降で最も早いﾄﾞﾗｲﾌﾞ(無い場合はnull)</returns>
		public static CDriveDataBase GetJustAfterDriveData(List<CDriveDataBase> in_DriveList, Decimal in_dcTime, Boolean in_bExcludeEqual = false)
		{
			CDriveDataBase oDriveData = null;
			try
			{
				foreach (CDriveDataBase item in in_DriveList)
				{
					// Candidates start after in_dcTime, or exactly at it unless in_bExcludeEqual
					// is set. For example, starts 1.0, 2.0 and 3.0 with time 2.0 give the 2.0
					// item, or the 3.0 item when equal is excluded.
					if ((item.StartTime > in_dcTime) || (!in_bExcludeEqual && item.StartTime == in_dcTime))
					{
						// Strict less-than keeps the earliest list entry among equal start times;
						// with no candidate the result stays null.
						if (oDriveData == null || item.StartTime < oDriveData.StartTime)
						{
							oDriveData = item;
						}
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oDriveData;
		}

		/// <summary>
		/// 指定時刻の直前のﾄﾞﾗｲﾌﾞﾃﾞｰﾀを取得
		/// </summary>
		/// <param name="in_DriveList">ﾄﾞﾗｲﾌﾞ一覧</param>
		/// <param name="in_dcTime">時刻</param>
		/// <param name="in_bExcludeEqual">true:指定時刻に終了するﾄﾞﾗｲﾌﾞを含めない</param>
		/// <returns>終了時刻が指定時刻以前で最も遅いﾄﾞﾗｲﾌﾞ(無い場合はnull)</returns>
		public static CDriveDataBase GetJustBeforDriveData(List<CDriveDataBase> in_DriveList, Decimal in_dcTime, Boolean in_bExcludeEqual)
		{
			CDriveDataBase oDriveData = null;
			try
			{
				foreach (CDriveDataBase item in in_DriveList)
				{
					// Mirrors the search above but on EndTime: the latest drive ending before
					// in_dcTime, or at it unless equal is excluded.
					if ((item.EndTime < in_dcTime) || (!in_bExcludeEqual && item.EndTime == in_dcTime))
					{
						if (oDriveData == null || item.EndTime > oDriveData.EndTime)
						{
							oDriveData = item;
						}
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oDriveData;
		}

		/// <summary>
		/// 指定した時間内(境界を含む)に掛かるﾄﾞﾗｲﾌﾞﾃﾞｰﾀを取得
		/// </summary>
		/// <param name="in_DriveList">ﾄﾞﾗｲﾌﾞ一覧</param>
		/// <param name="in_dcStartTime">開始時間[秒]</param>
		/// <param name="in_dcEndTime">終了時間[秒]</param>
		/// <returns>時間帯に含まれるﾄﾞﾗｲﾌﾞﾃﾞｰﾀ一覧(開始時刻の早い順)</returns>
		public static List<CDriveDataBase> GetDriveDataWithinTime(List<CDriveDataBase> in_DriveList, Decimal in_dcStartTime, Decimal in_dcEndTime)
		{
			List<CDriveDataBase> oRetList = null;
			try
			{
				oRetList = new List<CDriveDataBase>();
				foreach (CDriveDataBase item in in_DriveList)
				{
					// Inclusive overlap test: the window 1.00–2.00 takes an item running 2.00–3.00
					// and an instant item at 1.00, but not one ending at 0.99.
					if (item.StartTime <= in_dcEndTime && item.EndTime >= in_dcStartTime)
					{
						oRetList.Add(item);
					}
				}
				// Sorts through CompareTo by start time. List.Sort is not stable, so items with
				// equal starts may come out in any order.
				oRetList.Sort();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oRetList;
		}
		#endregion 静的メソッド

		#region 内部メソッド
		/// <summary>
		/// 基底部分(時刻、ｺﾒﾝﾄ、ﾘﾝｸ情報)のｺﾋﾟｰ
		/// </summary>
		/// <param name="in_DriveData">ｺﾋﾟｰ元</param>
		/// <param name="in_bCopyLink">false:ﾘﾝｸ情報はｺﾋﾟｰせず、ﾘﾝｸ無しにする</param>
		protected void CopyDriveDataBaseInfo(CDriveDataBase in_DriveData, Boolean in_bCopyLink = true)
		{
			try
			{
				this.StartTime = in_DriveData.StartTime;
				this.EndTime = in_DriveData.EndTime;
				this.CommentTitle = in_DriveData.CommentTitle;
				this.CommentDetail = in_DriveData.CommentDetail;
				// The link source is cloned rather than shared; with in_bCopyLink false the copy
				// has no link source.
				this.LinkSrcData = (in_bCopyLink && in_DriveData.LinkSrcData != null) ? in_DriveData.LinkSrcData.Clone() : null;
				// Always a fresh list, so the copy never shares the source's destination list; it
				// is filled with clones only when links are copied.
				this.LinkDstDataList = new List<CLinkCommandData>();
				if (in_bCopyLink)
				{
					foreach (CLinkCommandData item in in_DriveData.LinkDstDataList)
					{
						this.LinkDstDataList.Add(item.Clone());
					}
				}
				this.wk_EventIndex = in_DriveData.wk_EventIndex;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		#endregion 内部メソッド

		#region 定数
		/// <summary> ﾁｬｰﾄ時刻の最小単位[秒] </summary>
		protected static readonly Decimal Time_Resolution = 0.01m;
		#endregion 定数
	}
}
