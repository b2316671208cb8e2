using System;

using MAWorks.Function.Common;


namespace MAWorks.Data.Command
{
	/// <summary>
	/// ドライブのCommand用の基底クラスです。
	/// </summary>
	internal class CDriveCommandBase : CCommand
	{
		/** コマンド実行後の対象ユニット種別 */
		public UnitTypes			UnitType;
		/** コマンド実行後の対象ユニット番号 */
		public int					UnitNo;
		/** コマンド実行後の対象グラフページ番号 */
		public int					ChartPageNo;
		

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
		public CDriveCommandBase( ViewTypes in_ViewType, EditDataTypes in_DataType, 
																EditTypes in_EditType )
			: base( in_ViewType, in_DataType, in_EditType )
		{
			// Sentinel values meaning "no target". The caller must set UnitType, UnitNo and
			// ChartPageNo before Execute, since subclasses locate the chart page with them.
			UnitType			=UnitTypes.Unknown;
			UnitNo				=-1;
			ChartPageNo			=-1;
		}
		/// <summary>
		/// デストラクタ
		/// </summary>
		~CDriveCommandBase()
		{
		}
		/// <summary>
		/// コマンドの実行を行うメソッドです。
		/// </summary>
		public override void Execute()
		{
			try
			{
				base.Execute();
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
				base.UnExecute();
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
	}
}
