/*
 * Column names for the MA data tables, held as string constants. They cover result rows, transfer
 * counters, ready/hold/override state, per-station axis status flags, and motion and axis
 * parameters. Some values share words with CMasterColumnName but differ in case. For example,
 * HOMINGTYPE is "HomingType" here but "Homingtype" there, so the two classes cannot be swapped.
 */
using System;
using MAWorks.Presentation;
using MAWorks.Resources;

namespace MAWorks.Function.Define
{
	public class GetMAColumn
	{
		public const String NO = "NO";
		public const String MODEL = "Model";
		public const String VERSION = "Versionl";
		public const String VAL = "Value";
		public const String TYPE = "Type";
		public const String CODE = "Code";
		public const String MESSAGE = "Message";
		public const String TAGINT = "TagInt";

		/// <summary>
		/// Transfer-status and pass/error counter columns.
		/// </summary>
		public const String TRANSSTATUS = "TransStatus";
		public const String ERRORSTATUS = "ErrorStatus";
		public const String SENDPASSCNT = "SendPassCnt";
		public const String RECEVEPASSCNT = "RecevePassCnt";
		public const String ERRORCOUNT = "ErrorCount";

		/// <summary>
		/// Controller state columns for ready, hold and the override monitor.
		/// </summary>
		public const String ISREADY = "IsReady";
		public const String ISHOLD = "IsHold";
		public const String OVERRIDEMON = "OverRideMon";

		/// <summary>
		/// Per-station status columns. Each Is… value names one flag column, keyed by StationNo.
		/// </summary>
		public const String STNO = "StationNo";
		public const String ISSVON = "IsSVON";
		public const String ISHOME = "IsHOME";
		public const String ISAL = "IsAlarm";
		public const String ISWN = "IsWarning";
		public const String ISCOIN = "IsCOIN";
		public const String ISPOT = "IsPOT";
		public const String ISNOT = "IsNOT";
		public const String ISDEC = "IsDEC";

		/// <summary>
		/// Lowercase string is the same type as String, so these constants behave like the ones
		/// above.
		/// </summary>
		public const string FORM = "Form";
		public const string POS = "Position";
		public const string SPD = "Speed";
		public const string ACC = "Acc";
		public const string DCC = "Dcc";
		//フィルター種別
		public const string FILTERTYPE = "FilterType";
		//フィルタ時定数
		public const string FILTERTIME = "FilterTime";
		//JOG速度
		public const string JOGVEL = "JogVel";
		//STEP距離(+)
		public const string STEPDISTP = "StepDistP";
		//STEP距離(-)
		public const string STEPDISTN = "StepDistN";
		//STEP速度
		public const string STEPVEL = "StepVel";
		//原点位置
		public const string REFPOS = "RefPos";
		//位置決め速度
		public const string POSINGVEL = "PosingVel";
		//原点復帰方法
		public const string HOMINGTYPE = "HomingType";
		//原点復帰方向
		public const string HOMINGDIRECTION = "HomingDirection";
		//原点復帰速度
		public const string HOMINGVEL = "HomingVel";
		//原点接近速度
		public const string APPROACHVEL = "ApproachVel";
		//原点復帰クリープ速度
		public const string CREEPVEL = "CreepVel";
		//原点復帰距離
		public const string HOMINGDIST = "HomingDist";
		//Pset幅
		public const string PSETWIDTH = "PsetWidth";
		//始点位置
		public const string STARTPOINT = "StartPoint";
		//始点速度
		public const string STARTVEL = "StartVel";
		//逆行速度
		public const string BACKVEL = "BackVel";

	}
}
