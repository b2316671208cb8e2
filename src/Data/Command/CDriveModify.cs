/*
 * Undoable command that edits one drive entry of a chart page in the project's chart definition.
 * Execute writes AftDriveData over the entry found at BefDriveData's start time, and UnExecute
 * writes BefDriveData back over the entry found at AftDriveData's start time. Both then select the
 * entry just written. The caller must set both snapshots and the UnitType, UnitNo and ChartPageNo
 * fields before executing; the base constructor starts those fields at Unknown, -1 and -1.
 */
using System;

using MAWorks.Function.Common;


namespace MAWorks.Data.Command
{
	/// <summary>
	/// ドライブ情報の編集コマンドの基底クラスです。
	/// </summary>
	internal class CDriveModify : CDriveCommandBase
	{
		/** 編集前のドライブ情報 */
		public CDriveDataBase		BefDriveData;
		/** 編集後のドライブ情報 */
		public CDriveDataBase		AftDriveData;
		/** コメントのみの編集? */
		public bool					IsCommentOnly;
		
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CDriveModify()
			: this( ViewTypes.Chart, EditDataTypes.Drive, EditTypes.Modify )
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="in_ViewType">
		/// 実行結果反映対象ビュー
		/// </param>
		/// <param name="in_DataType">
		/// 編集対象データ種別
		/// </param>
		/// <param name="in_EditType">
		/// 編集種別
		/// </param>
		private CDriveModify( ViewTypes in_ViewType, EditDataTypes in_DataType, 
																EditTypes in_EditType )
			: base( in_ViewType, in_DataType, in_EditType )
		{
			BefDriveData			=null;
			AftDriveData			=null;
			IsCommentOnly			=false;
		}
		/// <summary>
		/// コマンドの実行を行うメソッドです。
		/// </summary>
		public override void Execute()
		{
			try
			{
				if( ( BefDriveData == null )
				||	( AftDriveData == null ) )
				{
					CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
				}
				
				base.Execute();
				UpdateDriveDef( BefDriveData, AftDriveData );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// コマンドの実行結果をアンドゥするメソッドです。
		/// </summary>
		public override void UnExecute()
		{
			try
			{
				if( ( BefDriveData == null )
				||	( AftDriveData == null ) )
				{
					CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
				}
				base.UnExecute();
				// Example: for a drive moved from start 2.0 to 3.0, undo looks up the entry at
				// 3.0, restores the 2.0 version and selects 2.0.
				UpdateDriveDef( AftDriveData, BefDriveData );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}	
		}
		/// <summary>
		/// ドライブ定義に実編集結果を反映します。
		/// </summary>
		/// <param name="in_befDriveData">
		/// ドライブ定義に反映する実編集結果の編集前のデータ
		/// </param>
		/// <param name="in_aftDriveData">
		/// ドライブ定義に反映する実編集結果の編集後のデータ
		/// </param>
		private void UpdateDriveDef( CDriveDataBase in_befDriveData,
									CDriveDataBase in_aftDriveData )
		{
			try
			{
				if( CData.GetInstance().ProjectData == null )
				{
					CMAException.ThrowMAException( MAWErrorCode.NG );
				}
				
				// The three target fields locate the page inside the chart definition.
				ChartPageInfo	l_PageInfo;
				l_PageInfo.UnitType		=UnitType;
				l_PageInfo.UnitNo		=UnitNo;
				l_PageInfo.ChartPageNo	=ChartPageNo;
				
				if( !IsCommentOnly )
				{
					// The snapshot is cloned, so the chart definition never holds the command's
					// own object, which must stay unchanged for repeated undo and redo.
					CData.GetInstance().ProjectData.ChartDef.UpdateDriveData( l_PageInfo, 
													in_befDriveData.StartTime, 
													in_aftDriveData.Clone(), true );
				}
				else
				{
					// With IsCommentOnly set, the comment-specific update is called instead of the
					// full entry update.
					CData.GetInstance().ProjectData.ChartDef.UpdateDriveComment( l_PageInfo, 
													in_befDriveData.StartTime, 
													in_aftDriveData.Clone(), true );
				}
				
				SelectDriveInfo l_SelectDriveInfo;
				l_SelectDriveInfo.UnitType		=UnitType;
				l_SelectDriveInfo.UnitNo		=UnitNo;
				l_SelectDriveInfo.ChartPageNo	=ChartPageNo;
				// The selection follows the written entry's start time, which may differ from the
				// start time used for the lookup.
				l_SelectDriveInfo.DriveStartTime=in_aftDriveData.StartTime;
				
				CData.GetInstance().ProjectData.ChartDef.SetSelectDriveInfo( 
														new SelectDriveInfo?( l_SelectDriveInfo ) );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
	}
}
