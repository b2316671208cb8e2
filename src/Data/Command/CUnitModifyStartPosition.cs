/*
 * A reversible edit command that changes the START speed and position of one unit's sequence
 * segment. The caller fills the before and after pairs, and the unit identity held by the base
 * command, before running it. Execute writes the after pair and UnExecute writes the before pair.
 * Both calls go through UpdateStartPosition, which edits the chart definition of the project
 * currently open in the CData singleton. Both directions first reject a command whose speed and
 * position are both unchanged, raising PARAM_ERR before the base class is called.
 */
using System;
using MAWorks.Function.Common;
using MAWorks.Function.Define;

namespace MAWorks.Data.Command
{
	/// <summary>
	/// CSequenceセグメントStart位置を変更のコマンドクラス
	/// </summary>
	class CUnitModifyStartPosition : CUnitCommandBase
	{
		/// <summary>
		/// Bef values are what UnExecute restores; Aft values are what Execute applies.
		/// </summary>
		public decimal BefStartSpeed;
		public decimal AftStartSpeed;
		public decimal BefStartPosition;
		public decimal AftStartPosition;

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CUnitModifyStartPosition() : this(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify) {}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="in_ViewType">ビュータイプ</param>
		/// <param name="in_DataType">データタイプ</param>
		/// <param name="in_EditType">編集タイプ</param>
		CUnitModifyStartPosition(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType) : base(in_ViewType, in_DataType, in_EditType)
		{
			// Everything starts at zero. A command executed without setting any field has equal
			// before and after pairs (0 = 0 twice), so it fails with PARAM_ERR.
			BefStartSpeed = 0;
			AftStartSpeed = 0;
			BefStartPosition = 0;
			AftStartPosition = 0;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Command.Execute
		/// </summary>
		public override void Execute()
		{
			try
			{
                // The command is rejected only when both values are unchanged. For example, speed
                // 10 → 10 with position 0 → 5 proceeds.
                if ((BefStartSpeed == AftStartSpeed) && (BefStartPosition == AftStartPosition))
                {
					// パラメータ指定が正しくない
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// 変更モードを戻す
				base.Execute();

				// START.Speed/Position値をリセットする
				UpdateStartPosition(AftStartSpeed, AftStartPosition);
			}
			catch (Exception ex)
			{
				// PARAM_ERR from the check above also ends up here, together with any failure from
				// the base call or the chart update.
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// Command.UnExecute
		/// </summary>
		public override void UnExecute()
		{
			try
			{
                // Uses the same check as Execute, so undoing a no-op command fails the same way.
                if ((BefStartSpeed == AftStartSpeed) && (BefStartPosition == AftStartPosition))
                {
					// パラメータ指定が正しくない
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// 変更モードを戻す
				base.UnExecute();

				// START.Speed/Position値をもとに戻す
				UpdateStartPosition(BefStartSpeed, BefStartPosition);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// START.Speed/Position値を変更する
		/// </summary>
		/// <param name="in_dcStartSpeed">START.Speed</param>
		/// <param name="in_dcStartPosition">START.Position</param>
		private void UpdateStartPosition(decimal in_dcStartSpeed, decimal in_dcStartPosition)
		{
			try
			{
				// プロジェクトデータにNullの場合、エラー
				if (CData.GetInstance().ProjectData == null)
				{
					// With no project open there is no chart definition to edit, so NG is raised
					// before ChartDef is touched.
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// CSequenceセグメントStart位置を変更する
				CData.GetInstance().ProjectData.ChartDef.UpdateStartPositon(this.UnitType, this.UnitNo, in_dcStartSpeed, in_dcStartPosition);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}

		}
		#endregion

	}
}
