/*
 * Holds one chart page: a page number, a list of drive entries, and a chart cycle derived from
 * that list. Insert, Remove and Update each validate or locate an entry by its start time through
 * the static CDriveDataBase helpers, then change DriveList. When in_bFinish is true they also sort
 * the list, raise UpdateDriveList and call UpdateChartCycle, which raises ChartCycleChanged only
 * when the value actually moves. Passing false lets a caller batch several edits and leave the
 * sort, the notification and the cycle update to a later finishing call.
 */
using System;
using System.Collections.Generic;

using MAWorks.Function.Common;


namespace MAWorks.Data
{
	/// <summary>
	/// グラフページデータの定義クラスです。
	/// </summary>
	public class CChartPageData
	{
		#region デリゲート
		/// <summary>
		/// ドライブ一覧更新通知イベントのデリゲート型
		/// </summary>
		/// <param name="in_sender">送信者</param>
		/// <param name="in_DriveData">ドライブ一覧</param>
		public delegate void UpdateDriveListEventHandler( object in_sender, 
												List< CDriveDataBase > in_DriveData );
		/// <summary>
		/// グラフ周期更新通知イベントのデリゲート型
		/// </summary>
		/// <param name="in_sender">送信者</param>
		/// <param name="in_ChartCycleTime">グラフ周期</param>
		public delegate void ChartCycleChangedEventHandler( object in_sender, decimal in_ChartCycleTime );

		#endregion
		
		#region 定数
		#endregion
		
		#region 変数
		/** ページ番号 */
		public int					PageNo;
		#endregion
		
		#region プロパティ
		/** ドライブ群 */
		public List< CDriveDataBase >		DriveList
		{
			// Replacing the list through this setter raises neither event and leaves ChartCycle
			// unchanged until UpdateChartCycle is called.
			get;
			set;
		}
		
		/// <summary>
		/// ドライブ一覧更新通知イベント
		/// ※以下のメソッド呼び出し時に発生
		///  ・CChartPageData.InsertDriveData
		///  ・CChartPageData.RemoveDriveData
		///  ・CChartPageData.UpdateDriveData
		/// </summary>
		public event UpdateDriveListEventHandler UpdateDriveList;

		/// <summary>
		/// グラフ周期
		/// </summary>
		public decimal				ChartCycle
		{
			// After construction only UpdateChartCycle writes this: it becomes the EndTime of the
			// list's last entry at that call, or 0 for an empty list.
			get;
			private set;
		}
		
		/// <summary>
		/// グラフ周期更新通知イベント
		/// </summary>
		public event ChartCycleChangedEventHandler ChartCycleChanged;
		#endregion
		
		#region ハンドラ
		#endregion
		
		#region 初期化
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CChartPageData()
		{
			PageNo				=0;
			DriveList			=new List< CDriveDataBase >();
			DriveList.Clear();
			ChartCycle			=0;
		}
		#endregion
		
		#region 処理
		/// <summary>
		/// 設定情報のクローンを生成します。
		/// </summary>
		/// <returns>クローンインスタンス</returns>
		public CChartPageData Clone()
		{
			CChartPageData		l_PageData	=null;
			
			try
			{
				l_PageData				=new CChartPageData();
				l_PageData.PageNo		=PageNo;
				foreach( CDriveDataBase q in DriveList )
				{
					// Each entry is cloned, so the copy holds its own entry objects, kept in this
					// list's current order.
					l_PageData.DriveList.Add( q.Clone() );
				}
				// ChartCycle is not copied but recomputed from the copied list; the new page has
				// no subscribers, so nothing outside is notified.
				l_PageData.UpdateChartCycle();
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
			return l_PageData;
		}
		/// <summary>
		/// 指定開始時刻のドライブデータを取得します。
		/// </summary>
		/// <param name="in_StartTime">ドライブの開始時刻</param>
		/// <returns>ドライブデータ</returns>
		public CDriveDataBase GetDriveData( decimal in_StartTime )
		{
			CDriveDataBase		l_DriveData	=null;
			
			try
			{
				l_DriveData				=CDriveDataBase.GetDriveData( DriveList, 
																in_StartTime );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
			return l_DriveData;
		}
		/// <summary>
		/// 指定した時間内のドライブデータを取得します。
		/// </summary>
		/// <param name="in_dcStartTime">開始時間[秒]</param>
		/// <param name="in_dcEndTime">終了時間[秒]</param>
		/// <returns>
		/// 時間帯に含まれるドライブデータリスト
		/// ※ドライブ開始時間が早い順にソートされます。
		/// </returns>
		public List<CDriveDataBase> GetDriveDataWithinTime( decimal in_dcStartTime, 
															decimal in_dcEndTime )
		{
			List<CDriveDataBase>	l_retList	=null;
			
			try
			{
				l_retList			=CDriveDataBase.GetDriveDataWithinTime( 
													DriveList, in_dcStartTime, in_dcEndTime );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
			return l_retList;
		}
		/// <summary>
		/// 指定開始時刻のドライブデータの存在確認を行います。
		/// </summary>
		/// <param name="in_StartTime">ドライブの開始時刻</param>
		/// <returns>
		/// true	：存在する
		/// false	：存在しない
		/// </returns>
		public bool IsExistDriveData( decimal in_StartTime )
		{
			bool	l_bRet	=false;
			
			try
			{
				if( GetDriveData( in_StartTime ) != null )
				{
					l_bRet		=true;
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
			return l_bRet;
		}
		/// <summary>
		/// 指定したドライブデータがリストに挿入可能か確認します。
		/// </summary>
		/// <param name="in_DriveData">確認対象のドライブデータ</param>
		/// <returns>
		/// true	：挿入可能
		/// false	：挿入不可
		/// </returns>
		public bool IsCanInsertDriveData( CDriveDataBase in_DriveData )
		{
			bool				l_bRet		=false;
			List< CDriveDataBase >	l_DriveList	=null;
			
			try
			{
				// The do/while(false) block lets each failed check break out with l_bRet still
				// false.
				do
				{
					// Any existing entry that GetDriveDataWithinTime returns for the candidate's
					// StartTime to EndTime span blocks the insert.
					l_DriveList			=GetDriveDataWithinTime( in_DriveData.StartTime, 
																	in_DriveData.EndTime );
					if( l_DriveList.Count > 0 )
					{
						break;
					}
					// An entry is also refused when it ends after CCommonDef.Chart_Time_Max;
					// ending exactly at that value is allowed.
					if( in_DriveData.EndTime > CCommonDef.Chart_Time_Max )
					{
						break;
					}
					l_bRet				=true;
				}
				while( false );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
			return l_bRet;
		}
		/// <summary>
		/// ドライブデータの追加を行います。
		/// </summary>
		/// <param name="in_DriveData">追加するドライブデータ</param>
		/// <param name="in_bFinish">
		/// 更新を通知するかどうか。
		/// </param>
		public void InsertDriveData( CDriveDataBase in_DriveData, bool in_bFinish=true )
		{
			try
			{
				// An entry that fails IsCanInsertDriveData is rejected with PARAM_ERR before the
				// list is touched.
				if( !IsCanInsertDriveData( in_DriveData ) )
				{
					CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
				}
				
				// The caller's object itself is stored, not a clone, so later changes to that
				// object show up in this page.
				DriveList.Add( in_DriveData );
				// With in_bFinish false the entry is only appended, so the list may be out of
				// order and ChartCycle stale until a finishing call.
				if( in_bFinish )
				{
					DriveList.Sort();
					if( UpdateDriveList != null )
					{
						UpdateDriveList( this, DriveList );
					}
					// Run after sorting, because UpdateChartCycle reads whichever entry ends up
					// last in the list.
					UpdateChartCycle();
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// ドライブデータの削除を行います。
		/// </summary>
		/// <param name="in_dcStartTime">削除するドライブデータの開始時刻</param>
		/// <param name="in_bFinish">
		/// 更新を通知するかどうか。
		/// </param>
		public void RemoveDriveData( decimal in_dcStartTime, bool in_bFinish=true )
		{
			CDriveDataBase	l_DriveData	=null;

			try
			{
				// The entry must match in_dcStartTime exactly; otherwise PARAM_ERR is raised and
				// nothing is removed.
				if( ( l_DriveData=GetDriveData( in_dcStartTime ) ) == null )
				{
					CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
				}
				DriveList.Remove( l_DriveData );
				if( in_bFinish )
				{
					DriveList.Sort();
					if( UpdateDriveList != null )
					{
						UpdateDriveList( this, DriveList );
					}
					UpdateChartCycle();
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// ドライブデータの更新を行います。
		/// </summary>
		/// <param name="in_dcStartTime">更新するドライブデータの開始時刻</param>
		/// <param name="in_DriveData">更新後のドライブデータ</param>
		/// <param name="in_bFinish">
		/// 更新を通知するかどうか。
		/// </param>
		public void UpdateDriveData( decimal in_dcStartTime, 
									CDriveDataBase in_DriveData, bool in_bFinish=true )
		{
			CDriveDataBase	l_DriveData	=null;
			int				l_nIndex	=-1;

			try
			{	
				// The old start time only finds the entry to replace; in_DriveData may carry a
				// different start time.
				if( ( l_DriveData=GetDriveData( in_dcStartTime ) )==null )
				{
					CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
				}
				l_nIndex				=DriveList.IndexOf( l_DriveData );
				// The replacement is a clone placed at the old index, so the caller's object is
				// not shared; no IsCanInsertDriveData check is made here, and the list is
				// re-sorted only when in_bFinish is true.
				DriveList[ l_nIndex ]	=in_DriveData.Clone();
				
				if( in_bFinish )
				{
					DriveList.Sort();
					if( UpdateDriveList != null )
					{
						UpdateDriveList( this, DriveList );
					}
					UpdateChartCycle();
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// グラフ周期の更新を行います。
		/// </summary>
		public void UpdateChartCycle()
		{
			decimal	l_dcNew		=0;

			try
			{
				if( DriveList.Count > 0 )
				{
					l_dcNew					=DriveList[ DriveList.Count-1 ].EndTime;
				}
				
				// Example: with ChartCycle at 10 and a last entry ending at 12.5, ChartCycle
				// becomes 12.5 and ChartCycleChanged receives 12.5. A second call finds no change
				// and raises nothing.
				if( l_dcNew != ChartCycle )
				{
					ChartCycle				=l_dcNew;
					if( ChartCycleChanged != null )
					{
						ChartCycleChanged( this, ChartCycle );
					}
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		#endregion
		
		#region イベント通知
		#endregion
		
		#region その他
		#endregion
	}
}
