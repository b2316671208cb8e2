/*
 * Changes the project's chart cycle offset as a command that can be undone. Execute checks the
 * before/after pair, runs the base Execute, then writes AftOffset. UnExecute runs the same check,
 * runs the base UnExecute, then writes BefOffset back. Callers must set both public fields before
 * either call, because the -1 defaults fail the check.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Data;
using MAWorks.Presentation;
using MAWorks.Function.Common;
using MAWorks.Function.Define;

namespace MAWorks.Data.Command
{
	internal class CChartModifyChartCycleOffset : CCommand
	{
		/// <summary>
		/// Value that UnExecute restores. It must be zero or more and must differ from AftOffset.
		/// </summary>
		public decimal BefOffset;
		public decimal AftOffset;

		public CChartModifyChartCycleOffset()
			: this(ViewTypes.Ribbon, EditDataTypes.Chart, EditTypes.Modify)
		{
		}

		private CChartModifyChartCycleOffset(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType) :
			base(in_ViewType, in_DataType, in_EditType)
		{
			// With the -1 sentinels, a command whose offsets were never assigned fails the check
			// with PARAM_ERR. Equal values fail too: BefOffset = 2 with AftOffset = 2 is rejected.
			BefOffset = -1;
			AftOffset = -1;
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <exception cref="MAWorksException"></exception>
		public override void Execute()
		{
			try
			{
				// The check runs before base.Execute, so an invalid command never reaches the base
				// step or the chart data.
				if ((BefOffset < 0) || (AftOffset < 0) || (BefOffset == AftOffset))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				base.Execute();

				UpdateChartCycleOffset(AftOffset);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}

		/// <summary>
		/// コマンド戻し処理
		/// </summary>
		/// <exception cref="MAWorksException"></exception>
		public override void UnExecute()
		{
			try
			{
				if ((BefOffset < 0) || (AftOffset < 0) || (BefOffset == AftOffset))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				base.UnExecute();

				UpdateChartCycleOffset(BefOffset);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}

		/// <summary>
		/// Throws NG when no project is loaded. Otherwise it passes the value to
		/// ChartDef.SetChartCycleOffset, and any exception goes through
		/// CMAException.ThrowException.
		/// </summary>
		private void UpdateChartCycleOffset(decimal in_dcOffset)
		{
			try
			{
				if (CData.GetInstance().ProjectData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}
				CData.GetInstance().ProjectData.ChartDef.SetChartCycleOffset(in_dcOffset);
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}
	}
}
