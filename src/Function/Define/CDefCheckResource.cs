/*
 * Column keys for check results, held as string constants: number, type, target, message, row,
 * page and start time.
 */
using System;

namespace MAWorks.Function.Define
{
	public class DEFCST_CHK
	{
		public const String NO = "No";
		public const String TYPE = "Type";
		public const String TARGET = "Target";
		public const String MESSAGE = "Message";
		public const String ROWNO = "RowNo";
		public const String PAGE = "Page";
		public const String STARTTIME = "StartTime";
	}
}
