using System.Windows;

namespace MAWorks.Function.Define
{
	/// <summary>
	/// 本クラスは各MAのレジスタ定義を参照するためだけのクラスです
	/// </summary>
	public class CRegisterDefine
	{
		/// <summary>
		/// データタイプ：Bit＋Word
		/// </summary>
		public const int DATATYPE_BITWORD = 0;
		/// <summary>
		/// データタイプ：Word
		/// </summary>
		public const int DATATYPE_WORD = 16;
		/// <summary>
		/// データタイプ：Long
		/// </summary>
		public const int DATATYPE_LONG = 32;
		/// <summary>
		/// レジスタータイプ：M
		/// </summary>
		public const int REGTYPE_M = 3;

	}
}
