/*
 * Base for commands that target one unit. It adds a unit type and number, which start as Unknown
 * and -1, and routes any exception from the base Execute or UnExecute through
 * CMAException.ThrowException.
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
	internal class CUnitCommandBase : CCommand
	{
		public UnitTypes UnitType;
		public int UnitNo;

		public CUnitCommandBase(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType) :
			base(in_ViewType, in_DataType, in_EditType)
		{
			// Unknown and -1 mark a unit that has not been chosen. These public fields are left
			// for the code that creates the command to fill in.
			UnitType = UnitTypes.Unknown;
			UnitNo = -1;
		}

		~CUnitCommandBase()
		{
		}

		/**
		 * コマンド実行
		 * @param なし
		 * @return なし
		 * @exception MAWorksException 未定義のデータタイプを指定
		 */
		public override void Execute()
		{
			try
			{
				base.Execute();
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}

		/**
		 * コマンド戻し処理
		 * @param なし
		 * @return なし
		 * @exception MAWorksException 未定義のデータタイプを指定
		 */
		public override void UnExecute()
		{
			try
			{
				base.UnExecute();
			}
			catch (Exception e)
			{
				CMAException.ThrowException(e);
			}
		}
	}
}
