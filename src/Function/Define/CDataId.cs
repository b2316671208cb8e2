/*
 * Holds string identifiers as constants so every user of an id shares one spelling. They cover a
 * model id, I/O unit ids, signal ids with SIGI_/SIGO_ and SIGSVI_/SIGSVO_ prefixes, SVI_ ids, and
 * Launcher ids.
 */
using System;

namespace MAWorks.Function.Define
{
	public class CDataId
	{
		// [モデル_
		public const String NONE = "none";
		public const String MD_MA100 = "MD_MA100";
		public const String IOU_IO2310 = "IOU_IO2310";
		public const String IOU_SERVO = "IOU_SERVO";
		public const String SIGI_START = "SIGI_START";
		public const String SIGI_HOLD = "SIGI_HOLD";
		public const String SIGI_RESET = "SIGI_RESET";
		public const String SIGI_JOG_STEP = "SIGI_JOG_STEP";
		public const String SIGI_OVR25 = "SIGI_OVR25";
		public const String SIGI_OVR50 = "SIGI_OVR50";
		public const String SIGI_ALL_AX_SVON = "SIGI_ALL_AX_SVON";
		public const String SIGI_ALL_AX_HOME = "SIGI_ALL_AX_HOME";
		public const String SIGO_READY = "SIGO_READY";
		public const String SIGO_RUN = "SIGO_RUN";
		public const String SIGO_HOLD = "SIGO_HOLD";
		public const String SIGO_ALARM = "SIGO_ALARM";
		/// <summary>
		/// The trailing lowercase n is part of the stored text itself, so these values match only
		/// that exact text.
		/// </summary>
		public const String SIGSVI_SVONn = "SIGSVI_SVONn";
		public const String SIGSVI_HOMEn = "SIGSVI_HOMEn";
		public const String SIGSVI_PMOVn = "SIGSVI_PMOVn";
		public const String SIGSVI_NMOVn = "SIGSVI_NMOVn";
		public const String SIGSVO_SVONn = "SIGSVO_SVONn";
		public const String SIGSVO_HOMEn = "SIGSVO_HOMEn";
		/// <summary>
		/// The Launcher values are mixed case while the constant names are upper case. String == in
		/// C# is ordinal and case-sensitive, so a match needs the value text, not the constant
		/// name.
		/// </summary>
		public const String LAUNCHER_SIGMAW = "Launcher_SigmaW";
		public const String LAUNCHER_MANUAL = "Launcher_Manual";
		public const String LAUNCHER_ALH_MA = "Launcher_AlarmListHelper_MA";
		public const String LAUNCHER_ALH_RT = "Launcher_AlarmListHelper_Rotary";
		public const String LAUNCHER_ALH_LR = "Launcher_AlarmListHelper_Linear";
		public const String SVI_HMSTn = "SVI_HMSTn";
		public const String SVI_PSIGn = "SVI_PSIGn";
		public const String SVI_RPSIGn = "SVI_RPSIGn";
	}

}
