/*
 * Moves a unit from one chart row number to another, as a command that can be undone. Execute
 * calls ChartDef.SetUnitRowNo with (before, after), and UnExecute swaps the two arguments to move
 * the unit back. Both methods first reject unset, negative or equal row numbers with PARAM_ERR,
 * before the base step runs. The base is given ViewTypes.Chart.
 */
using System;
using System.Windows.Controls;

using MAWorks.Data;
using MAWorks.Presentation;
using MAWorks.Function.Model;
using MAWorks.Function.Define;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command
{
	/// <summary>
	/// 軸/DI/DO定義の変更処理
	/// </summary>
	internal class CUnitModifyUnitRowNo : CUnitCommandBase
	{
		/// <summary>
		/// Both rows start at -1, so they must be assigned before Execute or UnExecute.
		/// </summary>
		public int BefUnitRowNo;
		public int AftUnitRowNo;

		public CUnitModifyUnitRowNo() :
			this(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify)
		{
		}

		private CUnitModifyUnitRowNo(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType) :
			base(in_ViewType, in_DataType, in_EditType)
		{
			BefUnitRowNo = -1;
			AftUnitRowNo = -1;
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <exception cref="MAWorksException">データタイプが不正な場合</exception>
		public override void Execute()
		{
			try
			{
				if ( ( BefUnitRowNo < 0 ) || ( AftUnitRowNo < 0 ) || ( BefUnitRowNo == AftUnitRowNo ) )
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				base.Execute();

				// With BefUnitRowNo = 3 and AftUnitRowNo = 5, Execute calls SetUnitRowNo(3, 5) and
				// UnExecute calls SetUnitRowNo(5, 3).
				UpdateUnitRowNo(BefUnitRowNo, AftUnitRowNo);

			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}

		/// <summary>
		/// コマンド戻し処理
		/// </summary>
		/// <exception cref="MAWorksException">データタイプが不正な場合</exception>
		public override void UnExecute()
		{
			try
			{
				if ((BefUnitRowNo < 0) || (AftUnitRowNo < 0) || (BefUnitRowNo == AftUnitRowNo))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				base.UnExecute();

				UpdateUnitRowNo(AftUnitRowNo, BefUnitRowNo);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}

		/// <summary>
		/// The first argument is the row the unit is in now and the second is its new row. Throws
		/// NG when no project is loaded.
		/// </summary>
		private void UpdateUnitRowNo( int in_nUnitRowNo, int in_nNewUnitRowNo )
		{
			try
			{
				if ( CData.GetInstance().ProjectData == null )
				{
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				//ユニットの行番号を変更
				CData.GetInstance().ProjectData.ChartDef.SetUnitRowNo(in_nUnitRowNo, in_nNewUnitRowNo);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}
	}
}
