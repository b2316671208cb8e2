/*
 * Column names for the master files, grouped by the section comments: unit definition, axis
 * definition, DI, DO and common. A lookup by these strings matches only identical text. Renaming a
 * constant changes nothing at run time, but changing a value changes which column is read.
 */
using System;
using MAWorks.Resources;
using MAWorks.Function.Common;

namespace MAWorks.Function.Define
{
	public class CMasterColumnName
	{
		// マスタファイル列名
		//[モデル_ユニット定義]
		public const String ID = "ID";
		public const String MODEL = "Model";
		public const String DISPLAY = "Display";
		public const String DISPLAYBASE = "DisplayBase";
		public const String TOOLTIP = "Tooltip";
		public const String TOOLTIPBASE = "TooltipBase";
		public const String PAGE = "Page";
		public const String SUPPORTIOMODULE = "SupportIOModule";
		/// <summary>
		/// Short constant names map to longer values. For example, SUNITMAX holds "ServoUnitMax"
		/// and SEVENTMAX holds "ServoEventMax".
		/// </summary>
		public const String SUNITMAX = "ServoUnitMax";
		public const String IUNITMAX = "InputUnitMax";
		public const String OUNITMAX = "OutputUnitMax";
		public const String SEVENTMAX = "ServoEventMax";
		public const String IEVENTMAX = "InputEventMax";
		public const String OEVENTMAX = "OutputEventMax";
		public const String IASSIGNMAX = "InputAssignMax";
		public const String OASSIGNMAX = "OutputAssignMax";
		/// <summary>
		/// IN and OUT are short names for the signal-count columns "InputSignalMax" and
		/// "OutputSignalMax".
		/// </summary>
		public const String IN = "InputSignalMax";
		public const String OUT = "OutputSignalMax";
		public const String ISINPUT = "IsInputSignal";
		public const String ISESSENTIAL = "IsEssential";
		public const String ORDER = "Order";
		public const String HEIGHT = "Height";
		// [モデル_軸定義]
		public const String MOTORTYPE = "Motortype";
		public const String COMMANDUNIT = "Commandunit";
		public const String PITCH = "Pitch";
		public const String PSTROKE = "Pstroke";
		public const String NSTROKE = "Nstroke";
		/// <summary>
		/// Keep the value text exactly as written, spelling included, because it is the column text
		/// being matched.
		/// </summary>
		public const String REDUCATIONNUM = "Reducationnum";
		public const String REDUCATIONDEN = "Reducationden";
		public const String USINGSERVOIO = "Usingservoio";
		public const String OTSETTING = "OTsetting";
		public const String BASECOMMANDSPEED = "Basecommandspeed";
		public const String AVGFILTERTIME = "Avgfiltertime";
		public const String ACCELERATIONUNIT = "Accelerationunit";
		public const String ACCTIME = "Acctime";
		public const String DECTIME = "Dectime";
		public const String ACCELERATION = "Acceleration";
		public const String DECELERATION = "Deceleration";
		public const String PSETWIDTH = "Psetwidth";
		public const String STARTPOSITION = "Startposition";
		public const String STARTSPEED = "Startspeed";
		public const String SHOWPOSITION = "Showposition";
		// [モデル_DI定義]
		public const String HINAME = "HiName";
		// [モデル_DO定義]
		public const String LONAME = "LoName";
		public const String ISDIRECTIO = "IsDirectIO";
		public const String DIRECTIOTYPE = "DirectIOType";

		// [モデル_共通]
		public const String DefaultPC_IP = "DEF_PC_IP";
		public const String DefaultPC_SB = "DEF_PC_SB";
		public const String DefaultPC_DF = "DEF_PC_DF";
		public const String DefaultMA_IP = "DEF_MA_IP";
		public const String ISSERVOIO = "IsServoIO";
		/// <summary>
		/// The common group mixes casing styles within its values, for example "JOGSpeed" beside
		/// "Homingtype".
		/// </summary>
		public const String JOGSPEED = "JOGSpeed";
		public const String STPSPEED = "STEPSpeed";
		public const String STEPDISTP = "STEPDistP";
		public const String STEPDISTN = "STEPDistN";
		public const String HOMINGTYPE = "Homingtype";
		public const String HOMINGDIRECTION = "Homingdirection";
		public const String HOMSPEED = "HOMESpeed";
		public const String APRSPEED = "AprSpeed";
		public const String CRPSPEED = "CrpSpeed";
		public const String HOMINGDIST = "Homingdist";

	}
}
