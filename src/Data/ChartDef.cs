/*
 * Holds the editable state of one time chart: display settings, hold times, target axes, the
 * ordered unit definitions with their chart pages and drive commands, and the input and output
 * signal bindings. Most changes go through its methods, which check arguments against the current
 * lists, apply the change and raise a matching event; most setters return early without an event
 * when the value is unchanged. Units are keyed by unit type plus unit number, and drives by chart
 * page number plus start time. A link is stored on both drives: as LinkSrcData on the destination
 * and as an entry in the source's LinkDstDataList. The collision checks (IsCanUpdateDriveData,
 * IsCanMoveDrive) walk the same link graph that UpdateDriveData and MoveDrive shift. Most public
 * methods pass any exception to CMAException.ThrowException.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

namespace MAWorks.Data
{
	// NOTE:ﾀｲﾑﾁｬｰﾄのﾃﾞﾌｫﾙﾄ値定義。
	// •ﾃﾞﾌｫﾙﾄ値はｻｰﾎﾞ、I/O、
	// UnitDef.csのｲﾆｼｬﾗｲｽﾞに記述する。

	/// <summary>
	/// ﾀｲﾑﾁｬｰﾄのﾃﾞﾌｫﾙﾄ値定義。
	/// •ﾃﾞﾌｫﾙﾄ値はｻｰﾎﾞ、I/O、
	/// UnitDef.csのｲﾆｼｬﾗｲｽﾞに記述する。
	/// </summary>
	public class CChartDef
	{
		// DriveChart内のはみ出し例外
		private class DriveChartOverException : Exception
		{
			/// <summary>
			/// The shown code throws this only from IsCanMoveDrive's range check, and
			/// IsCanUpdateDriveData catches it by type to report a drive running off the chart
			/// rather than a general error.
			/// </summary>
			public DriveChartOverException() : base() { }
		}

		#region 変数
		/// <summary> 機器ﾃｰﾌﾞﾙのｽﾃｰｼｮﾝ数 </summary>
		private static readonly UInt32 Device_StationNum = 4;

		// 表示関係
		/// <summary> 表示ｽｹｰﾙ </summary>
		public TimeScales TimeScale;
		/// <summary> 表示倍率 ×1,×2,×6.25,×10,×25,×50 </summary>
		public Decimal ViewScale;
		/// <summary> ﾁｬｰﾄ幅を固定するかつ真:固定しない、偽:固定する。 </summary>
		public Boolean IsFit;
		/// <summary> ﾀｲﾑﾁｬｰﾄｻｲｸﾙ(ﾀｲﾑﾁｬｰﾄの最大時間)※ﾀｲﾑﾁｬｰﾄ保持ﾃﾞｰﾀ</summary>
		public Decimal _ChartCycle;
		/// <summary> ﾀｲﾑﾁｬｰﾄｻｲｸﾙ補正値 </summary>
		public Decimal ChartCycleOffset;
		/// <summary> 自動ﾓｰﾄﾞｺﾏﾝﾄﾞﾀｲﾑｱｳﾄﾀｲﾑ </summary>
		public Decimal CommandTimeOut;
		/// <summary> ﾀｲﾑﾁｬｰﾄ繰返し指定形式はﾌﾟﾛｸﾞﾗﾑ繰返しﾌﾟﾛｸﾞﾗﾑ繰返ししない指定回数 </summary>
		public ChartRepeatTypes ChartRepeatType;
		/// <summary>	指定回数 </summary>
		public UInt32 ChartRepeatCount;
		/// <summary>	ｵｰﾊﾞｰﾗｲﾄﾞ	真:100%偽:クランプ値</summary>
		public OverRides OverRide;

		// イベントハンドラ
		private ScaleChangedEventHandler ScaleChangedEvent;
		/// <summary>
		/// Backing delegates for the events declared at the end of the class. Each event's add and
		/// remove accessors combine into or remove from one of these fields. A field stays null
		/// until a handler is attached, which is why every raise site tests it for null before
		/// invoking it.
		/// </summary>
		private IsFitChangedEventHandler IsFitChangedEvent;
		private CommandTimeOutChangedEventHandler CommandTimeOutChangedEvent;
		private ChartRepeatCountChangedEventHandler ChartRepeatCountChangedEvent;
		private ChartCycleOffsetChangedEventHandler ChartCycleOffsetChangedEvent;
		private ModifyHoldTimesEventHandler ModifyHoldTimesEvent;
		private TargetAxisChangedEventHandler TargetAxisChangedEvent;
		private OverRideChangedEventHandler OverRideChangedEvent;
		private SelectInfoChangedEventHandler SelectInfoChangedEvent;
		private AppendUnitDefEventHandler AppendUnitDefEvent;
		/// <summary>
		/// Pre and post removal share one delegate type. RemoveUnitDef invokes this one before the
		/// unit's links are unwound and before it leaves UnitDefList, and RemovedUnitDefEvent
		/// afterwards.
		/// </summary>
		private RemoveUnitDefEventHandler PreRemoveUnitDefEvent;
		private RemoveUnitDefEventHandler RemovedUnitDefEvent;
		private ModifyUnitDefInfoEventHandler ModifyUnitDefInfoEvent;
		private InsertedDriveDataEventHandler InsertedDriveDataEvent;
		private RemovedDriveDataEventHandler RemovedDriveDataEvent;
		private ModifyDriveDataEventHandler ModifyDriveDataEvent;
		private CreatedLinkDataEventHandler CreatedLinkDataEvent;
		private RemovedLinkDataEventHandler RemovedLinkDataEvent;
		private ModifyUnitRowNoEventHandler ModifyUnitRowNoEvent;
		private ModifyStartPositionEventHandler ModifyStartPositionEvent;
		private ModifyBindInfoEventHandler ModifyBindInfoEvent;
		#endregion 変数

		#region 公開プロパティー
		/// <summary>
		/// ﾀｲﾑﾁｬｰﾄである最大時間。
		/// </summary>
		public Decimal ChartCycle
		{	// ﾀｲﾑﾁｬｰﾄ保持値＋最大時間補正値
			// Adds the offset to the stored cycle and caps the sum at CCommonDef.Chart_Time_Max.
			// For example, a stored 8 with offset 3 reads as 11 unless the cap is lower. No lower
			// bound is applied, so a negative offset gives a value below _ChartCycle.
			get
			{
				Decimal dcChartCycle = _ChartCycle + ChartCycleOffset;
				if (dcChartCycle > CCommonDef.Chart_Time_Max)
				{
					return CCommonDef.Chart_Time_Max;
				}
				return dcChartCycle;
			}
		}
		/// <summary> ﾎｰﾙﾄﾞﾀｲﾑ </summary>
		public List<Decimal> HoldTimes { get; set; }
		/// <summary> ﾀｰｹﾞｯﾄｱｸｼｽ定義 </summary>
		public List<CTargetAxis> TargetAxis { get; set; }
		/// <summary> ﾕﾆｯﾄ設定情報 </summary>
		public List<CUnitDefBase> UnitDefList { get; set; }
		/// <summary> 入力信号ﾊﾞｲﾝﾄﾞ情報 </summary>
		public List<CBindInfo> InputSignalBindList { get; set; }
		/// <summary> 出力信号ﾊﾞｲﾝﾄﾞ情報 </summary>
		public List<CBindInfo> OutputSignalBindList { get; set; }
		/// <summary> 選択ﾄﾞﾗｲﾌﾞ情報 </summary>
		public SelectDriveInfo? SelectDriveInfo { get; set; }
		/// <summary> 選択ﾘﾝｸ情報 </summary>
		public SelectLinkInfo? SelectLinkInfo { get; set; }
		#endregion 公開プロパティー

		#region コンストラクタ
		/// <summary>
		/// ﾃﾞｰﾀの初期化
		/// </summary>
		public CChartDef()
		{
			// Starts with an unknown time scale, a 1x view, zero cycle, offset and timeout,
			// endless repeat and 100% override. The lists below start empty, and both selection
			// properties keep their default of null.
			TimeScale = TimeScales.Unknown;
			ViewScale = 1.00m;
			IsFit = false;
			_ChartCycle = 0;
			ChartCycleOffset = 0;
			CommandTimeOut = 0;
			ChartRepeatType = ChartRepeatTypes.Forever;
			ChartRepeatCount = 0;
			OverRide = OverRides.Percent_100;

			HoldTimes = new List<Decimal>();
			HoldTimes.Clear();

			TargetAxis = new List<CTargetAxis>();
			TargetAxis.Clear();

			UnitDefList = new List<CUnitDefBase>();
			UnitDefList.Clear();

			InputSignalBindList = new List<CBindInfo>();
			InputSignalBindList.Clear();

			OutputSignalBindList = new List<CBindInfo>();
			OutputSignalBindList.Clear();
		}
		#endregion コンストラクタ

		#region 公開メソッド
		// ユニット定義情報データの設定メソッド群
		/// <summary>
		/// 新規ﾕﾆｯﾄ情報の挿入ｲﾝﾃﾞｯｸｽ取得
		/// </summary>
		/// <returns>ﾕﾆｯﾄ情報の挿入ｲﾝﾃﾞｯｸｽ</returns>
		public Int32 GetNewUnitRowNo()
		{
			// A new unit's row index is the current count, which appends it at the end. AddUnitDef
			// takes this as in_nRowNo, and SetUnitRowNo uses it as the exclusive upper bound for
			// row indices.
			return UnitDefList.Count;
		}
		/// <summary>
		/// ﾕﾆｯﾄ情報のｲﾝﾃﾞｯｸｽ取得
		/// </summary>
		/// <param name="in_UnitDef">ﾕﾆｯﾄ情報</param>
		/// <returns>ﾕﾆｯﾄ情報のｲﾝﾃﾞｯｸｽ(見つからない場合は-1)</returns>
		public Int32 GetUnitRowNo(CUnitDefBase in_UnitDef)
		{
			// Units are matched by unit type plus unit number, not by reference, so a copy
			// carrying the same keys finds the stored unit's row. The result stays -1 when nothing
			// matches.
			Int32 iIndex = -1;
			try
			{
				//ﾕﾆｯﾄの種類で照合
				foreach (CUnitDefBase item in UnitDefList)
				{
					if ((item.UnitType == in_UnitDef.UnitType) && (item.UnitNo == in_UnitDef.UnitNo))
					{
						iIndex = UnitDefList.IndexOf(item);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return iIndex;
		}
		/// <summary>
		/// 新規ﾕﾆｯﾄ番号取得
		/// </summary>
		/// <param name="in_UnitType">取得するﾕﾆｯﾄ番号のﾕﾆｯﾄ種類</param>
		/// <returns>ﾕﾆｯﾄ番号</returns>
		public Int32 GetNewUnitNo(UnitTypes in_UnitType)
		{
			// Collects the numbers already used by units of this type, then counts up from 0 until
			// one is free, so gaps are reused. With 0, 1 and 3 in use the result is 2; with no
			// units of the type it is 0.
			Int32 iNewNo = 0;
			List<Int32> UnitNos = new List<Int32>();
			try
			{
				// 指定のﾕﾆｯﾄﾀｲﾌﾟのﾘｽﾄ作成
				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitType == in_UnitType)
					{
						UnitNos.Add(item.UnitNo);
					}
				}
				while (UnitNos.IndexOf(iNewNo) >= 0)
				{	//ﾕﾆｯﾄ番号が使用されている間繰り返す。
					iNewNo++;
				}	//新規ﾕﾆｯﾄ番号
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return iNewNo;
		}
		/// <summary>
		/// 新規ｽﾃｰｼｮﾝ番号取得
		/// </summary>
		/// <returns>ｽﾃｰｼｮﾝ番号</returns>
		public Int32 GetNewStationNo()
		{
			// Station numbers start at 1, not 0. Only servo-type units that are CServoUnitDef
			// instances contribute, and the smallest unused number from 1 upward is returned. For
			// example, stations 1 and 2 in use give 3; stations 2 and 3 in use give 1.
			Int32 iNewStationNo = 1;
			List<Int32> StationNos = new List<Int32>();
			try
			{
				// ｻｰﾎﾞﾕﾆｯﾄのﾘｽﾄ作成
				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitType == UnitTypes.ServoUnit)
					{
						CServoUnitDef item2 = item as CServoUnitDef;
						if (item2 != null)
							StationNos.Add(item2.StationNo);
					}
				}
				while (StationNos.IndexOf(iNewStationNo) >= 0)
				{
					iNewStationNo++;	//新規ｽﾃｰｼｮﾝ番号
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return iNewStationNo;
		}
		/// <summary>
		/// 新規ﾕﾆｯﾄの初期ﾕﾆｯﾄ名取得
		/// </summary>
		/// <param name="in_UnitType">取得するﾕﾆｯﾄ名のﾕﾆｯﾄ種類</param>
		/// <returns>ﾕﾆｯﾄ名</returns>
		public String GetDefaultUnitName(UnitTypes in_UnitType)
		{
			DataTable oTable = null;
			String strUnitName = "";
			String strUnitNameBase = "";
			Int32 iNumber = 1;

			try
			{
				// ﾕﾆｯﾄ種類毎のDefaul値ﾃｰﾌﾞﾙ取得
				switch (in_UnitType)
				{
					case UnitTypes.ServoUnit:
						// Each unit type has its own default master table. A type other than the
						// three listed leaves oTable null, which ends in the NG error below.
						oTable = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoUnitDefault, null);
						break;
					case UnitTypes.InputUnit:
						oTable = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.InputUnitDefault, null);
						break;
					case UnitTypes.OutputUnit:
						oTable = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.OutputUnitDefault, null);
						break;
				}

				if ((oTable == null) || (oTable.Rows.Count <= 0))
				{
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// The base name is the DisplayBase column of the first row only.
				DataRow oRow = oTable.Rows[0];
				strUnitNameBase = oRow["DisplayBase"] as String;
				
				// 基本ﾕﾆｯﾄ名のみのについて調べていく
				while (true)
				{
					// Appends 1, 2, 3 and so on to the base name until IsUsedUnitName reports the
					// result free. If base1 and base2 exist, base3 is returned. The loop has no
					// upper limit; it stops because there are only finitely many units.
					strUnitName = strUnitNameBase + iNumber.ToString();
					// 使用されていない場合は、ﾙｰﾌﾟを抜けて該当のﾕﾆｯﾄ名を返す。
					if (!IsUsedUnitName(strUnitName)) { break; }
					iNumber++;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}

			return strUnitName;
		}
		/// <summary>
		/// ｺﾋﾟｰﾕﾆｯﾄ名作成
		/// </summary>
		/// <param name="in_strUnitName">ﾕﾆｯﾄ名</param>
		/// <returns>ﾕﾆｯﾄ名</returns>
		public String GetCopyUnitName(String in_strUnitName)
		{
			String strFormat;
			String strUnitName = "";
			Int32  iNumber = 1;

			try
			{
				// 複写の先頭に付帯するテキストを作成
				strFormat = YeResource.GetString("COPYUNITNAME_FORMAT");
				// 使用されていない場合は、ﾙｰﾌﾟを抜けて該当のﾕﾆｯﾄ名を返す
				while (true)
				{
					// The trial number rises from 1 until the prefixed name is not used by any
					// unit, so copying the same unit twice yields two different names.
					strUnitName = String.Format(strFormat, iNumber) + in_strUnitName;
					if (!IsUsedUnitName(strUnitName)) { break; }
					iNumber++;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return strUnitName;
		}
		/// <summary>
		/// ﾕﾆｯﾄ名が使用済みか判定
		/// </summary>
		/// <param name="in_strUnitName">ﾕﾆｯﾄ名</param>
		/// <param name="in_WithoutUnitType">ﾕﾆｯﾄ種類(指定したものに付いては除外する)</param>
		/// <param name="in_nWithoutUnitNo">ﾕﾆｯﾄ番号(指定したものに付いては除外する)</param>
		/// <returns>true : 使用済み, false : 未使用</returns>
		public Boolean IsUsedUnitName(String in_strUnitName, UnitTypes in_WithoutUnitType = UnitTypes.Unknown, Int32 in_nWithoutUnitNo = -1)
		{
			// A name counts as used when any unit carries it, unless that unit is exactly the
			// excluded type-and-number pair; this lets a rename ignore the unit being renamed.
			// With the default arguments, a unit is excluded only if its type is Unknown and its
			// number is -1. Names are compared with exact string equality.
			Boolean bUsedName = false;

			try
			{
				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitName == in_strUnitName)
					{
						if (item.UnitType != in_WithoutUnitType || item.UnitNo != in_nWithoutUnitNo)
						{
							bUsedName = true;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bUsedName;
		}
		
		/// <summary>
		/// 指定したﾕﾆｯﾄの設定可能な上限を取得
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <returns>ﾕﾆｯﾄの設定可能な上限</returns>
		public UInt32 GetUnitMaxNum(UnitTypes in_UnitType)
		{
			DataTable oMaster = null;
			UInt32 nResult = 0;
			try
			{
				// Limits are read from the first row of the Controller master table. A missing or
				// empty table raises ERR_INVALID_PRJFILE.
				oMaster = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.Controller, null);
				if ((oMaster == null) || (0 >= oMaster.Rows.Count))
				{
					CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
				}
				switch (in_UnitType)
				{
					case UnitTypes.ServoUnit:
						// These casts unbox, so each column must hold a UInt32 value exactly. A
						// unit type outside the three cases leaves the result at 0.
						nResult = (System.UInt32)oMaster.Rows[0]["ServoUnitMax"];
						break;
					case UnitTypes.InputUnit:
						nResult = (System.UInt32)oMaster.Rows[0]["InputUnitMax"];
						break;
					case UnitTypes.OutputUnit:
						nResult = (System.UInt32)oMaster.Rows[0]["OutputUnitMax"];
						break;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return nResult;
		}
		/// <summary>
		/// 追加可能か判定
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <returns>true : 追加可能, false : 追加不可能</returns>
		public Boolean IsCanAddUnit(UnitTypes in_UnitType)
		{
			Boolean bAdd = false;
			UInt32 nMaxCount = 0;
			UInt32 nCount = 0;

			try
			{
				// Counts the existing units of the type and allows one more only while the count
				// is below the master limit. A limit of 0 (also the result for an unlisted type)
				// never allows an addition.
				nMaxCount = GetUnitMaxNum(in_UnitType);

				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitType == in_UnitType)
					{
						nCount++;
					}
				}

				if (nCount < nMaxCount)
				{
					bAdd = true;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bAdd;
		}

		/// <summary>
		/// 表示ｽｹｰﾙ・表示倍率の設定
		/// </summary>
		/// <param name="in_TimeScale">表示ｽｹｰﾙ</param>
		/// <param name="in_dcViewScale">表示倍率</param>
		public void SetScales(TimeScales in_TimeScale, Decimal in_dcViewScale)
		{
			try
			{
				// Both values are written and ScaleChanged is raised with the new pair when either
				// one differs. When both are unchanged, nothing happens.
				if ((TimeScale == in_TimeScale) && (ViewScale == in_dcViewScale))
				{
					return;
				}

				TimeScale = in_TimeScale;
				ViewScale = in_dcViewScale;

				if (ScaleChangedEvent != null)
				{
					ScaleChangedEvent(TimeScale, ViewScale);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾁｬｰﾄ幅固定を設定
		/// </summary>
		/// <param name="in_bFit"></param>
		public void SetIsFit(Boolean in_bFit)
		{
			try
			{
				// IsFitChanged is raised only on an actual change of the flag.
				if (IsFit == in_bFit)
				{
					return;
				}

				IsFit = in_bFit;

				if (IsFitChangedEvent != null)
				{
					IsFitChangedEvent(IsFit);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 自動ﾓｰﾄﾞｺﾏﾝﾄﾞのﾀｲﾑｱｳﾄ時間を設定
		/// </summary>
		/// <param name="in_dcCommandTimeOut">ﾀｲﾑｱｳﾄ時間</param>
		public void SetCommandTimeOut(Decimal in_dcCommandTimeOut)
		{
			try
			{
				// Same pattern as the other setters: the event carries the new timeout and fires
				// only when the value differs.
				if (CommandTimeOut == in_dcCommandTimeOut)
				{
					return;
				}

				CommandTimeOut = in_dcCommandTimeOut;

				if (CommandTimeOutChangedEvent != null)
				{
					CommandTimeOutChangedEvent(CommandTimeOut);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 繰り返し形式、回数を設定
		/// </summary>
		/// <param name="in_ChartRepeatType">繰り返し形式</param>
		/// <param name="in_unChartRepeatCount">繰り返し回数</param>
		public void SetChartRepeatCount(ChartRepeatTypes in_ChartRepeatType, UInt32 in_unChartRepeatCount)
		{
			try
			{
				// Type and count are treated as one setting. A change in either updates both and
				// raises a single ChartRepeatCountChanged with the pair.
				if ((ChartRepeatType == in_ChartRepeatType) && (ChartRepeatCount == in_unChartRepeatCount)) { return; }
				ChartRepeatType = in_ChartRepeatType;
				ChartRepeatCount = in_unChartRepeatCount;
				if (ChartRepeatCountChangedEvent != null) { ChartRepeatCountChangedEvent(ChartRepeatType, ChartRepeatCount); }
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// OverRideを設定
		/// </summary>
		/// <param name="in_value">OverRide種類</param>
		public void SetOverride(OverRides in_value)
		{
			try
			{
				// OverRideChanged carries no arguments, so subscribers read OverRide themselves.
				if (OverRide == in_value) { return; }
				OverRide = in_value;
				if (OverRideChangedEvent != null) { OverRideChangedEvent(); }
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		
		/// <summary>
		/// Target軸を設定
		/// </summary>
		/// <param name="in_value">ﾀｰｹﾞｯﾄｱｸｼｽ定義</param>
		public void SetTargetAxis(CTargetAxis in_value)
		{
			CTargetAxis item = null;
			try
			{
				// Axes are identified by No. The first entry with the same No is the one compared
				// and replaced.
				foreach (CTargetAxis Target in TargetAxis)
				{
					if (Target.No == in_value.No)
					{
						item = Target;
						break;
					}
				}
				// An unseen No is appended. A known No is replaced by in_value only when IsTarget
				// differs, so an entry whose IsTarget is unchanged is left as stored, even if its
				// other fields differ, and no event fires.
				if ((item == null) || (item.IsTarget != in_value.IsTarget))
				{
					if (item == null)
					{
						TargetAxis.Add(in_value);
						item = in_value;
					}
					// For a new axis, item is in_value itself, so this writes it over itself. For
					// an existing axis, it swaps the stored object for in_value.
					TargetAxis[TargetAxis.IndexOf(item)] = in_value;
					if (TargetAxisChangedEvent != null) { TargetAxisChangedEvent(in_value); }
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾀｲﾑﾁｬｰﾄ補正時間を設定
		/// </summary>
		/// <param name="in_dcOffset">補正時間</param>
		public void SetChartCycleOffset(Decimal in_dcOffset)
		{
			try
			{
				// ChartCycle sums this offset on every read, so the property reflects the new
				// offset at once without recomputing _ChartCycle.
				if (ChartCycleOffset == in_dcOffset)
				{
					return;
				}

				ChartCycleOffset = in_dcOffset;

				if (ChartCycleOffsetChangedEvent != null)
				{
					ChartCycleOffsetChangedEvent(ChartCycleOffset);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 選択ﾄﾞﾗｲﾌﾞ情報の設定
		/// </summary>
		/// <param name="in_SelectDriveInfo">ﾄﾞﾗｲﾌﾞ情報</param>
		public void SetSelectDriveInfo(SelectDriveInfo? in_SelectDriveInfo)
		{
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			try
			{
				// Returns when both old and new selections are null. It also returns when they
				// compare equal, through Nullable.Equals on the wrapped values.
				if (SelectDriveInfo == null && in_SelectDriveInfo == null) return;
				if (SelectDriveInfo != null)
				{
					if (SelectDriveInfo.Equals(in_SelectDriveInfo)) return;
				}
				if (in_SelectDriveInfo != null)
				{
					// A non-null selection must name an existing unit, a chart page on it and a
					// drive at DriveStartTime. Any missing piece raises PARAM_ERR before state
					// changes.
					oUnitDef = GetUnitDef(in_SelectDriveInfo.Value.UnitType, in_SelectDriveInfo.Value.UnitNo);
					if (oUnitDef == null) CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					oChartPageData = oUnitDef.GetChartPageData(in_SelectDriveInfo.Value.ChartPageNo);
					if (oChartPageData == null) CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					if (!oChartPageData.IsExistDriveData(in_SelectDriveInfo.Value.DriveStartTime)) CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				SelectDriveInfo = in_SelectDriveInfo;
				// Selecting a drive (or clearing it) also clears the link selection, so after this
				// call only the drive selection can be non-null. One SelectInfoChanged reports
				// both.
				SelectLinkInfo = null;

				if (SelectInfoChangedEvent != null)
				{
					SelectInfoChangedEvent(SelectDriveInfo, SelectLinkInfo);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 選択ﾘﾝｸ情報の設定
		/// </summary>
		/// <param name="in_SelectLinkInfo">ﾘﾝｸ情報</param>
		public void SetSelectLinkInfo(SelectLinkInfo? in_SelectLinkInfo)
		{
			try
			{
				// Mirrors SetSelectDriveInfo. Equal or doubly null values return without an event.
				if (SelectLinkInfo == null && in_SelectLinkInfo == null) return;
				if (SelectLinkInfo != null)
				{
					if (SelectLinkInfo.Equals(in_SelectLinkInfo)) return;
				}
				ChartPageInfo stChartPageInfo = new ChartPageInfo();
				if (in_SelectLinkInfo != null)
				{
					stChartPageInfo.ChartPageNo = in_SelectLinkInfo.Value.ChartPageNo;
					stChartPageInfo.UnitType = in_SelectLinkInfo.Value.SrcCommandData.UnitType;
					stChartPageInfo.UnitNo = in_SelectLinkInfo.Value.SrcCommandData.UnitNo;
					// Both ends of the link must be existing drives on the link's chart page.
					// IsExistDriveData returns false for a missing drive but raises PARAM_ERR
					// itself when the unit or page is missing.
					if (!IsExistDriveData(stChartPageInfo, in_SelectLinkInfo.Value.SrcCommandData.StartTime)) CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					stChartPageInfo.ChartPageNo = in_SelectLinkInfo.Value.ChartPageNo;
					stChartPageInfo.UnitType = in_SelectLinkInfo.Value.DstCommandData.UnitType;
					stChartPageInfo.UnitNo = in_SelectLinkInfo.Value.DstCommandData.UnitNo;
					if (!IsExistDriveData(stChartPageInfo, in_SelectLinkInfo.Value.DstCommandData.StartTime)) CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);

				}
				SelectLinkInfo = in_SelectLinkInfo;
				// Selecting a link clears the drive selection.
				SelectDriveInfo = null;
				if (SelectInfoChangedEvent != null)
				{
					SelectInfoChangedEvent(SelectDriveInfo, SelectLinkInfo);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 直接ｲﾝﾀｰﾛｯｸの存在確認
		/// </summary>
		/// <param name="in_nOutputUnitNo">出力ﾕﾆｯﾄ番号</param>
		/// <returns>発見した入力ﾕﾆｯﾄ番号(見つからない場合は-1)</returns>
		public Int32 GetDirectIOLinkSrcUnitNo(Int32 in_nOutputUnitNo)
		{
			Int32 nResult = -1;
			try
			{
				CInputUnitDef oInput;
				foreach(CUnitDefBase oUnit in UnitDefList)
				{
					oInput=null;
					// Only input units that are CInputUnitDef instances are considered. The first
					// one in row order that has direct IO link enabled and points at the given
					// output unit number supplies the result, or -1 remains.
					if (oUnit.UnitType == UnitTypes.InputUnit && (oInput = oUnit as CInputUnitDef) != null)
					{
						if (oInput.IsUseDirectIOLink && oInput.DirectIOLinkUnitNo == in_nOutputUnitNo)
						{
							nResult = oInput.UnitNo;
							break;
						}
					}

				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return nResult;
		}

		/// <summary>
		/// ﾎｰﾙﾄﾞﾀｲﾑを追加
		/// </summary>
		/// <param name="in_dcHoldTime">追加ﾎｰﾙﾄﾞﾀｲﾑ</param>
		public void AddHoldTime(Decimal in_dcHoldTime)
		{
			try
			{
				//同じ値を持つものが存在する場合、処理を行わない。
				foreach (Decimal item in HoldTimes)
				{
					if (item == in_dcHoldTime)
					{
						return;
					}
				}
				HoldTimes.Add(in_dcHoldTime);
				// Sorting after each Add keeps the list ascending; for example, adding 5 to {2, 8}
				// gives {2, 5, 8}.
				HoldTimes.Sort();
				if (ModifyHoldTimesEvent != null)
				{
					ModifyHoldTimesEvent();
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾎｰﾙﾄﾞﾀｲﾑを更新
		/// </summary>
		/// <param name="in_nIndex">ﾎｰﾙﾄﾞﾀｲﾑﾘｽﾄの添え字</param>
		/// <param name="in_dcHoldTime">新ﾎｰﾙﾄﾞﾀｲﾑ</param>
		public void ModifyHoldTime(Int32 in_nIndex, Decimal in_dcHoldTime)
		{
			try
			{
				//不正なインデックスは引き受けることは出来ません
				if (HoldTimes.Count < in_nIndex + 1)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				//同じ値を持つものが存在する場合はエラー
				foreach (Decimal item in HoldTimes)
				{
					if (item == in_dcHoldTime)
					{
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					}
				}
				HoldTimes[in_nIndex] = in_dcHoldTime;
				// Re-sorting can move the written value to another position. In {2, 5, 8},
				// changing index 0 to 9 gives {5, 8, 9}, so in_nIndex no longer points at it.
				HoldTimes.Sort();
				if (ModifyHoldTimesEvent != null)
				{
					ModifyHoldTimesEvent();
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾎｰﾙﾄﾞﾀｲﾑを削除
		/// </summary>
		/// <param name="in_nIndex">ﾎｰﾙﾄﾞﾀｲﾑﾘｽﾄの添え字</param>
		public void RemoveHoldTime(Int32 in_nIndex)
		{
			try
			{
				//不正なインデックスは引き受けることは出来ません
				if (HoldTimes.Count < in_nIndex + 1)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				HoldTimes.RemoveAt(in_nIndex);
				HoldTimes.Sort();
				if (ModifyHoldTimesEvent != null)
				{
					ModifyHoldTimesEvent();
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾎｰﾙﾄﾞﾀｲﾑを設定
		/// </summary>
		/// <param name="in_HoldTimes">ﾎｰﾙﾄﾞﾀｲﾑﾘｽﾄ</param>
		public void SetHoldTimes(List<Decimal> in_HoldTimes)
		{
			try
			{
				// Replaces the whole list with a copy of the given values. The caller's list
				// object is not kept.
				HoldTimes.Clear();
				HoldTimes.AddRange(in_HoldTimes);
				HoldTimes.Sort();
				//同じ値を持つものは破棄する。
				for (Int32 iIndex = HoldTimes.Count - 1; iIndex >= 1; iIndex--)
				{
					if (HoldTimes[iIndex] == HoldTimes[iIndex - 1])
					{
						HoldTimes.RemoveAt(iIndex);
					}
				}
				// The event is raised even when the resulting list equals the old one.
				if (ModifyHoldTimesEvent != null)
				{
					ModifyHoldTimesEvent();
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 指定されたﾕﾆｯﾄの存在を取得
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <param name="in_nUnitNo">ﾕﾆｯﾄ番号</param>
		/// <returns>true : 存在, false : 存在しない</returns>
		public Boolean IsExistUnit(UnitTypes in_UnitType, Int32 in_nUnitNo)
		{
			Boolean bExist = false;
			try
			{
				foreach (CUnitDefBase item in UnitDefList)
				{
					// Existence means a unit with the same type and unit number; names are not
					// compared here.
					if (item.UnitType == in_UnitType && item.UnitNo == in_nUnitNo)
					{
						bExist = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bExist;
		}
		/// <summary>
		/// ﾕﾆｯﾄ定義を追加
		/// </summary>
		/// <param name="in_nRowNo">ﾕﾆｯﾄ情報の挿入ｲﾝﾃﾞｯｸｽ</param>
		/// <param name="in_UnitDef">追加するﾕﾆｯﾄ定義</param>
		public void AddUnitDef(Int32 in_nRowNo, CUnitDefBase in_UnitDef)
		{
			CUnitDefBase oClone = null;
			try
			{
				// ﾕﾆｯﾄが既に存在するかﾁｪｯｸ
				if (IsExistUnit(in_UnitDef.UnitType, in_UnitDef.UnitNo))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// ﾕﾆｯﾄ名が使用済みかﾁｪｯｸ
				if (IsUsedUnitName(in_UnitDef.UnitName))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// The list receives the object returned by Clone(false), not in_UnitDef. Later
				// edits to the caller's object therefore do not reach the stored unit, and events
				// report the stored object.
				oClone = in_UnitDef.Clone(false);
				// in_nRowNo must lie between 0 and Count inclusive, as List.Insert requires.
				// GetNewUnitRowNo gives the end position.
				UnitDefList.Insert(in_nRowNo, oClone);
				// Subscribes the stored unit so that any change in its own cycle recomputes the
				// overall chart cycle. Link records in its drives are then mirrored onto partner
				// drives before AppendUnitDef is raised, and the cycle is recalculated last.
				oClone.ChartCycleChanged += new CUnitDefBase.ChartCycleChangedEventHandler(UnitDef_ChartCycleChanged);

				// ﾘﾝｸ情報の更新
				UpdateLinkInfoByUnitDef(oClone, true);

				if (AppendUnitDefEvent != null)
				{
					AppendUnitDefEvent(UnitDefList.IndexOf(oClone), oClone);
				}

				// ﾀｲﾑﾁｬｰﾄの更新
				UpdateChartCycle();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄの削除
		/// </summary>
		/// <param name="in_UnitDef">ﾕﾆｯﾄ定義</param>
		public void RemoveUnitDef(CUnitDefBase in_UnitDef)
		{
			Int32 nIndex = -1;
			CUnitDefBase oUnitDef = null;
			try
			{
				// The unit is found by type and number, so in_UnitDef can be any object carrying
				// the same keys. The stored instance is what gets removed and reported.
				nIndex = GetUnitRowNo(in_UnitDef);
				if (nIndex < 0)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oUnitDef = UnitDefList[nIndex];
				if (PreRemoveUnitDefEvent != null)
				{
					PreRemoveUnitDefEvent(nIndex, oUnitDef);
				}
				// Partner drives lose their link records that point to or from this unit's drives
				// while the unit is still in the list.
				UpdateLinkInfoByUnitDef(oUnitDef, false);
				UnitDefList.RemoveAt(nIndex);
				// Removing a new delegate instance works because delegate removal matches on
				// target and method. Without it, the removed unit would keep calling
				// UpdateChartCycle on this chart.
				oUnitDef.ChartCycleChanged -= new CUnitDefBase.ChartCycleChangedEventHandler(UnitDef_ChartCycleChanged);
				if (RemovedUnitDefEvent != null)
				{
					RemovedUnitDefEvent(nIndex, oUnitDef);
				}
				UpdateChartCycle();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 各ﾕﾆｯﾄ定義のﾀｲﾑﾁｬｰﾄｻｲｸﾙ変更ｲﾍﾞﾝﾄﾊﾝﾄﾞﾗの再登録
		/// </summary>
		public void ReregistEventHandler()
		{
			try
			{
				// Units put into UnitDefList through its public setter get no subscription from
				// AddUnitDef, and this attaches one. Removing before adding means a unit that
				// already has one subscription still ends with one, not two.
				foreach (CUnitDefBase UnitDef in UnitDefList)
				{
					UnitDef.ChartCycleChanged -= new CUnitDefBase.ChartCycleChangedEventHandler(UnitDef_ChartCycleChanged);
					UnitDef.ChartCycleChanged += new CUnitDefBase.ChartCycleChangedEventHandler(UnitDef_ChartCycleChanged);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄ定義のﾀｲﾑﾁｬｰﾄｻｲｸﾙ変更ｲﾍﾞﾝﾄﾊﾝﾄﾞﾗ
		/// </summary>
		private void UnitDef_ChartCycleChanged(Object in_sender, Decimal in_ChartCycleTime)
		{
			try
			{
				// The sender and the new value are ignored; the cycle is recomputed from all
				// units.
				UpdateChartCycle();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾀｲﾑﾁｬｰﾄの更新
		///</summary>
		public void UpdateChartCycle()
		{
			Decimal dcMaxChartTime = 0;
			try
			{
				// The stored cycle becomes the largest unit ChartCycle, or 0 when the list is
				// empty or no unit exceeds 0. For example, cycles 5, 12 and 7 give 12. No event is
				// raised here, and the offset and the cap are applied only when ChartCycle is
				// read.
				foreach (CUnitDefBase Unit in UnitDefList)
				{
					if (Unit.ChartCycle > dcMaxChartTime)
					{
						dcMaxChartTime = Unit.ChartCycle;
					}
				}
				if (dcMaxChartTime != _ChartCycle)
				{
					_ChartCycle = dcMaxChartTime;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄ定義よりﾘﾝｸ情報を更新
		/// </summary>
		/// <param name="in_UnitDef">ﾕﾆｯﾄ定義</param>
		/// <param name="in_bAdd">true:追加,false:削除</param>
		private void UpdateLinkInfoByUnitDef(CUnitDefBase in_UnitDef, Boolean in_bAdd)
		{
			try
			{
				// Applies the link update to every drive on every chart page of the unit. Partners
				// are always looked up on the same page number, so links never cross pages.
				foreach (CChartPageData page in in_UnitDef.ChartPageList)
				{
					UpdateLinkInfoByUnitDef(in_UnitDef, page.PageNo, in_bAdd);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄ定義よりﾘﾝｸ情報を更新
		/// </summary>
		/// <param name="in_UnitDef">ﾕﾆｯﾄ定義</param>
		/// <param name="in_nChartPageNo">ﾘﾝｸ情報を更新するﾁｬｰﾄﾍﾟｰｼﾞ</param>
		/// <param name="in_bAdd">true:追加,false:削除</param>
		private void UpdateLinkInfoByUnitDef(CUnitDefBase in_UnitDef, Int32 in_nChartPageNo, Boolean in_bAdd)
		{
			try
			{
				ChartPageInfo stChartPageInfo = new ChartPageInfo();
				stChartPageInfo.UnitType = in_UnitDef.UnitType;
				stChartPageInfo.UnitNo = in_UnitDef.UnitNo;
				stChartPageInfo.ChartPageNo = in_nChartPageNo;

				CChartPageData oChartPageData;
				oChartPageData = in_UnitDef.GetChartPageData(in_nChartPageNo);

				if (oChartPageData == null)
				{
					// A page listed in ChartPageList but not returned by GetChartPageData raises
					// PARAM_ERR.
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				foreach (CDriveDataBase item in oChartPageData.DriveList)
				{
					UpdateLinkInfo(stChartPageInfo, item, in_bAdd);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾘﾝｸ情報を更新
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_DriveData">ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞ</param>
		/// <param name="in_bAdd">true:追加,false:削除</param>
		private void UpdateLinkInfo(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData, Boolean in_bAdd)
		{
			try
			{
				// oSrcLink is this drive as partners refer to it: the page's unit type and number
				// plus the drive's start time.
				CLinkCommandData oSrcLink = new CLinkCommandData(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo, in_DriveData.StartTime);

				ChartPageInfo stChartPageInfoOther;
				// If this drive has a source, the source drive's destination list gains (add) or
				// loses (remove) the entry naming this drive. Only the first entry matching unit
				// type, unit number and start time is removed.
				if (in_DriveData.LinkSrcData != null)
				{
					stChartPageInfoOther = new ChartPageInfo();
					stChartPageInfoOther.UnitType = in_DriveData.LinkSrcData.UnitType;
					stChartPageInfoOther.UnitNo = in_DriveData.LinkSrcData.UnitNo;
					stChartPageInfoOther.ChartPageNo = in_ChartPageInfo.ChartPageNo;
					CDriveDataBase oDriveDataSrc = GetDriveData(stChartPageInfoOther, in_DriveData.LinkSrcData.StartTime);

					if (in_bAdd)
					{
						// A separate clone is added for each partner instead of sharing oSrcLink.
						oDriveDataSrc.LinkDstDataList.Add(oSrcLink.Clone());
					}
					else
					{
						for (Int32 iIndex = 0; iIndex < oDriveDataSrc.LinkDstDataList.Count; iIndex++)
						{
							CLinkCommandData item = oDriveDataSrc.LinkDstDataList[iIndex];
							if (item.UnitType == oSrcLink.UnitType && item.UnitNo == oSrcLink.UnitNo && item.StartTime == oSrcLink.StartTime)
							{
								oDriveDataSrc.LinkDstDataList.RemoveAt(iIndex);
								break;
							}
						}
					}
				}

				// Each destination drive gets its LinkSrcData set to this drive when adding and
				// cleared to null when removing.
				foreach (CLinkCommandData item1 in in_DriveData.LinkDstDataList)
				{
					stChartPageInfoOther = new ChartPageInfo();
					stChartPageInfoOther.UnitType = item1.UnitType;
					stChartPageInfoOther.UnitNo = item1.UnitNo;
					stChartPageInfoOther.ChartPageNo = in_ChartPageInfo.ChartPageNo;
					CDriveDataBase oDriveDataSrc = GetDriveData(stChartPageInfoOther, item1.StartTime);

					if (in_bAdd)
					{
						oDriveDataSrc.LinkSrcData = oSrcLink.Clone();
					}
					else
					{
						oDriveDataSrc.LinkSrcData = null;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄ情報を更新
		/// </summary>
		/// <param name="in_UnitDef">ﾕﾆｯﾄ定義</param>
		public void UpdateUnitDefInfo(CUnitDefBase in_UnitDef)
		{
			Int32 nIndex = -1;
			CUnitDefBase oUnitDef = null;
			try
			{
				// Copies unit-level settings from in_UnitDef into the stored instance found by
				// type and number, so the stored object and its ChartCycleChanged subscription
				// stay in place. CopyUnitDefInfo decides which fields are copied.
				nIndex = GetUnitRowNo(in_UnitDef);
				if (nIndex < 0)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oUnitDef = UnitDefList[nIndex];
				oUnitDef.CopyUnitDefInfo(in_UnitDef);

				if (ModifyUnitDefInfoEvent != null)
				{
					ModifyUnitDefInfoEvent(nIndex, oUnitDef);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 指定したﾁｬｰﾄﾍﾟｰｼﾞのﾄﾞﾗｲﾌﾞ数取得
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <param name="in_nChartPageNo">ﾁｬｰﾄﾍﾟｰｼﾞ</param>
		/// <returns>ﾄﾞﾗｲﾌﾞ数</returns>
		public UInt32 GetRegisteredDriveNum(UnitTypes in_UnitType, Int32 in_nChartPageNo)
		{
			UInt32 unDriveNum = 0;
			CChartPageData oChartPageData = null;
			try
			{
				// Sums the drive counts on the given page number across all units of the type, not
				// one unit. A unit without that page adds nothing. IsCanInsertDrive compares this
				// total with the per-type event limit.
				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitType == in_UnitType)
					{
						oChartPageData = item.GetChartPageData(in_nChartPageNo);
						if (oChartPageData != null)
						{
							unDriveNum += (UInt32)oChartPageData.DriveList.Count;
						}
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return unDriveNum;
		}
		/// <summary>
		/// 指定ﾕﾆｯﾄ定義情報取得
		/// </summary>
		/// <param name="in_UnitType">取得するﾕﾆｯﾄ種類</param>
		/// <param name="in_nUnitNo">取得するﾕﾆｯﾄ番号</param>
		/// <returns>ﾕﾆｯﾄ情報</returns>
		public CUnitDefBase GetUnitDef(UnitTypes in_UnitType, Int32 in_nUnitNo)
		{
			CUnitDefBase oUnitDef = null;
			try
			{
				foreach (CUnitDefBase item in UnitDefList)
				{
					// Returns the first unit in row order with this type and number, or null.
					if (item.UnitType == in_UnitType && item.UnitNo == in_nUnitNo)
					{
						oUnitDef = item;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oUnitDef;
		}
		/// <summary>
		/// 指定ﾕﾆｯﾄ名ﾕﾆｯﾄ情報取得
		/// </summary>
		/// <param name="in_UnitName">取得するﾕﾆｯﾄ名</param>
		/// <returns>ﾕﾆｯﾄ情報</returns>
		public CUnitDefBase GetUnitDef(String in_UnitName)
		{
			CUnitDefBase oUnitDef = null;
			try
			{
				foreach (CUnitDefBase item in UnitDefList)
				{
					// Names are compared with exact string equality, and the first unit in row
					// order wins. Null is returned when no unit carries the name.
					if (item.UnitName == in_UnitName)
					{
						oUnitDef = item;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oUnitDef;
		}
		/// <summary>
		/// 指定ｽﾃｰｼｮﾝﾕﾆｯﾄ定義情報取得
		/// </summary>
		/// <param name="in_StationNo">取得するｽﾃｰｼｮﾝ番号</param>
		/// <returns>ｽﾃｰｼｮﾝﾕﾆｯﾄ情報</returns>
		public CServoUnitDef GetServoUnitDef(Int32 in_StationNo)
		{
			CServoUnitDef oServoUnitDef = null;
			try
			{
				CServoUnitDef item1;

				foreach (CUnitDefBase item in UnitDefList)
				{
					item1 = item as CServoUnitDef;
					// Matches StationNo on any CServoUnitDef in the list, without checking
					// UnitType. Null is returned when no station matches.
					if (item1 != null && item1.StationNo == in_StationNo)
					{
						oServoUnitDef = item1;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oServoUnitDef;
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ取得
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ開始時刻</param>
		/// <returns>ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ</returns>
		public CDriveDataBase GetDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime)
		{
			CDriveDataBase oDriveData = null;
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			try
			{
				// A missing unit or page raises PARAM_ERR. The drive lookup itself is left to
				// CChartPageData.GetDriveData, whose result is passed back as is, and callers in
				// this class test it for null.
				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oDriveData = oChartPageData.GetDriveData(in_dcStartTime);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oDriveData;
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの存在確認
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ開始時刻</param>
		/// <returns>true : 存在する, false : 存在しない</returns>
		public Boolean IsExistDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime)
		{
			Boolean bExist = false;
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;

			try
			{
				// A missing unit or page raises PARAM_ERR instead of returning false. Only the
				// drive lookup can yield false.
				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				bExist = oChartPageData.IsExistDriveData(in_dcStartTime);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bExist;
		}
		/// <summary>
		/// 指定ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞが挿入可能か判定
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_DriveData">挿入したいドライブ情報</param>
		/// <returns>true : 挿入可能, false : 挿入不可能</returns>
		public Boolean IsCanInsertDrive(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData)
		{
			Boolean bCanInsert = false;
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			CDriveDataBase oJADriveData = null;
			try
			{
				// Checks run in order and the first failure returns false. They are: the page's
				// own insert rule, the gap before a directly linked following drive, the per-type
				// drive limit counted over all units of that type, and finally that an output unit
				// using direct IO link takes no drives.
				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				if (!oChartPageData.IsCanInsertDriveData(in_DriveData))
				{
					goto Exit_IsCanInsertDrive;
				}

				// 直ﾘﾝｸのｷﾞｬｯﾌﾟﾁｪｯｸの追記
				oJADriveData = CDriveDataBase.GetJustAfterDriveData(oChartPageData.DriveList, in_DriveData.EndTime, true);
				if (oJADriveData != null)
				{
					if (oJADriveData.LinkSrcData != null)
					{
						Decimal dcDstTime;
						dcDstTime = GetLinkTimerStartTime(in_ChartPageInfo.ChartPageNo, oJADriveData);
						if (dcDstTime <= in_DriveData.StartTime) { goto Exit_IsCanInsertDrive; }
					}
				}

				UInt32 unMax = 0;
				// Counts drives on this page number across all units of the same type.
				UInt32 unCount = GetRegisteredDriveNum(oUnitDef.UnitType, oChartPageData.PageNo);
				DataTable oMasterController = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.Controller, null);
				switch (oUnitDef.UnitType)
				{
					case UnitTypes.ServoUnit:
						unMax = (System.UInt32)oMasterController.Rows[0]["ServoEventMax"];
						break;
					case UnitTypes.InputUnit:
						unMax = (System.UInt32)oMasterController.Rows[0]["InputEventMax"];
						break;
					case UnitTypes.OutputUnit:
						unMax = (System.UInt32)oMasterController.Rows[0]["OutputEventMax"];
						break;
					default:
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
						break;
				}

				// Full when the count has reached the limit; for example, 32 registered drives
				// against a limit of 32 refuses the insert.
				if (unCount >= unMax)
				{
					goto Exit_IsCanInsertDrive;
				}

				// 直ｲﾝﾀｰﾛｯｸのﾁｪｯｸ
				if (in_ChartPageInfo.UnitType == UnitTypes.OutputUnit)
				{
					COutputUnitDef oOutput = oUnitDef as COutputUnitDef;
					if (oOutput != null && oOutput.IsUseDirectIOLink)
					{
						goto Exit_IsCanInsertDrive;
					}
				}

				// Every early goto skips this line, so any failed check leaves the result false.
				bCanInsert = true;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		Exit_IsCanInsertDrive:
			return bCanInsert;
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ挿入
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_DriveData">挿入したいドライブ情報</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void InsertDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData, Boolean in_bFinish = true)
		{
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			CDriveDataBase oClone = null;
			try
			{
				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// The page stores a clone. UpdateLinkInfo reads in_DriveData, so the links it
				// declares are mirrored onto the partner drives, and the event reports
				// in_DriveData rather than the stored clone.
				oClone = in_DriveData.Clone();
				oChartPageData.InsertDriveData(oClone, in_bFinish);
				UpdateLinkInfo(in_ChartPageInfo, in_DriveData, true);
				// Clears the drive selection and, with it, the link selection. When no drive is
				// selected this call returns at once, so an existing link selection stays.
				SetSelectDriveInfo(null);

				// in_bFinish is also handed to the page insert, and it gates the InsertedDriveData
				// event.
				if (in_bFinish && InsertedDriveDataEvent != null)
				{
					InsertedDriveDataEvent(in_ChartPageInfo, in_DriveData);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ削除
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ開始時刻</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void RemoveDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, Boolean in_bFinish = true)
		{
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			CDriveDataBase oClone = null;
			try
			{
				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// oClone holds the stored drive returned by the page, not a copy. Its links are
				// unwound on partners before the page removes it, and it is then passed to
				// RemovedDriveData.
				oClone = oChartPageData.GetDriveData(in_dcStartTime);
				if (oClone == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				UpdateLinkInfo(in_ChartPageInfo, oClone, false);
				oChartPageData.RemoveDriveData(in_dcStartTime, true);
				SetSelectDriveInfo(null);

				if (in_bFinish && RemovedDriveDataEvent != null)
				{
					RemovedDriveDataEvent(in_ChartPageInfo, oClone);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ更新
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ開始時刻</param>
		/// <param name="in_DriveData">指定したいドライブ情報</param>
		/// <param name="in_bCommentOnly">ｺﾒﾝﾄのみか？</param>
		/// <param name="in_bFinish">処理完了するか</param>
		private void _UpdateDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, CDriveDataBase in_DriveData, Boolean in_bCommentOnly, Boolean in_bFinish = true)
		{
			CUnitDefBase oUnitDef = null;
			CChartPageData oChartPageData = null;
			try
			{
				// Only the page number is fixed here. Unit type and number are filled in per
				// partner below, so one struct serves every lookup.
				ChartPageInfo stChartPageInfo = new ChartPageInfo();
				stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;

				oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				// oDrive is a copy taken before the update, so the drive's old link lists are
				// still at hand after the page replaces the record.
				CDriveDataBase oDrive = oChartPageData.GetDriveData(in_dcStartTime).Clone();
				if (oDrive == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// The selection is cleared before the record changes.
				SetSelectDriveInfo(null);
				oChartPageData.UpdateDriveData(in_dcStartTime, in_DriveData, true);
				// Partners key their records by start time, so they need changes only when the
				// start moves. For example, moving a drive from 10 to 14 changes the source's
				// destination entry with start 10 to 14, and sets each destination's LinkSrcData
				// start to 14.
				if (in_dcStartTime != in_DriveData.StartTime)
				{
					CDriveDataBase oDriveOther;
					// ﾘﾝｸ元ﾃﾞｰﾀのﾘﾝｸ先情報を変更
					if (oDrive.LinkSrcData != null)
					{
						stChartPageInfo.UnitType = in_DriveData.LinkSrcData.UnitType;
						stChartPageInfo.UnitNo = in_DriveData.LinkSrcData.UnitNo;
						oDriveOther = GetDriveData(stChartPageInfo, oDrive.LinkSrcData.StartTime);
						if (oDriveOther == null)
						{
							CMAException.ThrowMAException(MAWErrorCode.NG);
						}
						// 自ﾃﾞｰﾀを指すﾘﾝｸ情報の開始時刻を変更
						foreach (CLinkCommandData item in oDriveOther.LinkDstDataList)
						{
							// Only the first destination entry naming this unit at the old start
							// time is rewritten.
							if (item.UnitType == in_ChartPageInfo.UnitType && item.UnitNo == in_ChartPageInfo.UnitNo && item.StartTime == in_dcStartTime)
							{
								item.StartTime = in_DriveData.StartTime;
								break;
							}
						}
					}
					// ﾘﾝｸ先ﾃﾞｰﾀのﾘﾝｸ元情報を変更
					foreach (CLinkCommandData item in oDrive.LinkDstDataList)
					{
						stChartPageInfo.UnitType = item.UnitType;
						stChartPageInfo.UnitNo = item.UnitNo;
						oDriveOther = GetDriveData(stChartPageInfo, item.StartTime);
						if (oDriveOther == null)
						{
							CMAException.ThrowMAException(MAWErrorCode.NG);
						}
						oDriveOther.LinkSrcData.StartTime = in_DriveData.StartTime;
					}
				}

				// in_bCommentOnly is passed through so subscribers can tell a comment-only edit
				// from a full one.
				if (in_bFinish && ModifyDriveDataEvent != null)
				{
					ModifyDriveDataEvent(in_ChartPageInfo, in_DriveData, in_bCommentOnly);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾘﾝｸ(元指定)が作成可能か判定
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始時刻</param>
		/// <returns>true:作成可能,false:作成不可能</returns>
		public Boolean IsCanCreateLinkDriver(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime)
		{
			Boolean bCreate = false;
			try
			{
				// A link source must be an existing drive. A missing drive raises PARAM_ERR rather
				// than returning false.
				if (!IsExistDriveData(in_ChartPageInfo, in_dcStartTime))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				// Servo and input units can be link sources. Output units, and any other type,
				// return false.
				switch (in_ChartPageInfo.UnitType)
				{
					case UnitTypes.ServoUnit:
						bCreate = true;
						break;
					case UnitTypes.InputUnit:
						bCreate = true;
						break;
					case UnitTypes.OutputUnit:
						// 出力ユニットのデータ部にはリンク情報を生成出来ない
						break;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bCreate;
		}
		/// <summary>
		/// ﾘﾝｸ先として使用可能か判定
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <returns>true : 使用可能, false : 使用不可</returns>
		public Boolean IsCanConnectLinkDriver(UnitTypes in_UnitType)
		{
			Boolean bConnect = false;
			try
			{
				// Servo and output units can receive links. Input units cannot, and unlisted types
				// give false.
				switch (in_UnitType)
				{
					case UnitTypes.ServoUnit:
						bConnect = true;
						break;
					case UnitTypes.InputUnit:
						// 入力ﾕﾆｯﾄはﾘﾝｸ先として使用することは出来ません
						bConnect = false;
						break;
					case UnitTypes.OutputUnit:
						bConnect = true;
						break;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bConnect;
		}
		
		/// <summary>
		/// ﾘﾝｸ先として使用可能か判定
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始時刻</param>
		/// <returns>true : 使用可能, false : 使用不可</returns>
		public Boolean IsCanConnectLinkDriver(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime)
		{
			Boolean bCreate = false;
			CDriveDataBase oDrive = null;
			try
			{
				// Besides the type rule, a destination drive can have only one source, so it is
				// accepted only while its LinkSrcData is null. A source, by contrast, can have
				// many destinations in its LinkDstDataList.
				oDrive = GetDriveData(in_ChartPageInfo, in_dcStartTime);
				if (oDrive == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				switch (in_ChartPageInfo.UnitType)
				{
					case UnitTypes.ServoUnit:
						// ﾘﾝｸ先を作成するには、ﾘﾝｸ先情報が他のﾘﾝｸ元から使用されていないか？
						if (oDrive.LinkSrcData == null)
						{
							bCreate = true;
						}
						break;
					case UnitTypes.InputUnit:
						// 入力ﾕﾆｯﾄはﾘﾝｸ先として使用することは出来ません
						bCreate = false;
						break;
					case UnitTypes.OutputUnit:
						// ﾘﾝｸ先を作成するには、ﾘﾝｸ先情報が他のﾘﾝｸ元から使用されていないか？
						if (oDrive.LinkSrcData == null)
						{
							bCreate = true;
						}
						break;
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return bCreate;
		}
		/// <summary>
		/// ﾘﾝｸ情報の作成
		/// </summary>
		/// <param name="in_nChartPageNo">ﾁｬｰﾄﾍﾟｰｼﾞ番号</param>
		/// <param name="in_SrcLinkCommandData">ﾘﾝｸ元ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞ</param>
		/// <param name="in_DstLinkCommandData">ﾘﾝｸ先ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞ</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void CreateLinkData(Int32 in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData, Boolean in_bFinish = true)
		{
			try
			{
				CDriveDataBase oDriveDataSrc = null;
				CDriveDataBase oDriveDataDst = null;
				ChartPageInfo stChartPageInfo = new ChartPageInfo();
				stChartPageInfo.ChartPageNo = in_nChartPageNo;

				stChartPageInfo.UnitType = in_SrcLinkCommandData.UnitType;
				stChartPageInfo.UnitNo = in_SrcLinkCommandData.UnitNo;
				// Both ends are validated before either drive is touched, so a rejected link
				// leaves both drives unchanged.
				if (!IsCanCreateLinkDriver(stChartPageInfo, in_SrcLinkCommandData.StartTime))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oDriveDataSrc = GetDriveData(stChartPageInfo, in_SrcLinkCommandData.StartTime);
				if (oDriveDataSrc == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				stChartPageInfo.UnitType = in_DstLinkCommandData.UnitType;
				stChartPageInfo.UnitNo = in_DstLinkCommandData.UnitNo;
				if (!IsCanConnectLinkDriver(stChartPageInfo, in_DstLinkCommandData.StartTime))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oDriveDataDst = GetDriveData(stChartPageInfo, in_DstLinkCommandData.StartTime);
				if (oDriveDataDst == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// The link is written on both drives: a clone of the destination goes into the
				// source's list, and a clone of the source becomes the destination's LinkSrcData.
				oDriveDataSrc.LinkDstDataList.Add(in_DstLinkCommandData.Clone());
				oDriveDataDst.LinkSrcData = in_SrcLinkCommandData.Clone();

				// Clears any link selection; this is a no-op when no link is selected. The event
				// receives further clones rather than the caller's objects.
				SetSelectLinkInfo(null);
				if (in_bFinish && CreatedLinkDataEvent != null)
				{
					CreatedLinkDataEvent(in_nChartPageNo, in_SrcLinkCommandData.Clone(), in_DstLinkCommandData.Clone());
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾘﾝｸ情報の削除
		/// </summary>
		/// <param name="in_nChartPageNo">ﾁｬｰﾄﾍﾟｰｼﾞ番号</param>
		/// <param name="in_SrcLinkCommandData">ﾘﾝｸ元ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞ</param>
		/// <param name="in_DstLinkCommandData">ﾘﾝｸ先ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞ</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void RemoveLinkData(Int32 in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData, Boolean in_bFinish = true)
		{
			try
			{
				CDriveDataBase oDriveDataSrc = null;
				CDriveDataBase oDriveDataDst = null;
				ChartPageInfo stChartPageInfo = new ChartPageInfo();
				stChartPageInfo.ChartPageNo = in_nChartPageNo;

				stChartPageInfo.UnitType = in_SrcLinkCommandData.UnitType;
				stChartPageInfo.UnitNo = in_SrcLinkCommandData.UnitNo;
				oDriveDataSrc = GetDriveData(stChartPageInfo, in_SrcLinkCommandData.StartTime);
				if (oDriveDataSrc == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				stChartPageInfo.UnitType = in_DstLinkCommandData.UnitType;
				stChartPageInfo.UnitNo = in_DstLinkCommandData.UnitNo;
				oDriveDataDst = GetDriveData(stChartPageInfo, in_DstLinkCommandData.StartTime);
				if (oDriveDataDst == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// Removes only the first destination entry matching type, number and start time.
				// The destination's source is then cleared without comparing it to
				// in_SrcLinkCommandData.
				for (Int32 iIndex = 0; iIndex < oDriveDataSrc.LinkDstDataList.Count; iIndex++)
				{
					CLinkCommandData item = oDriveDataSrc.LinkDstDataList[iIndex];
					if (item.UnitType == in_DstLinkCommandData.UnitType && item.UnitNo == in_DstLinkCommandData.UnitNo && item.StartTime == in_DstLinkCommandData.StartTime)
					{
						oDriveDataSrc.LinkDstDataList.RemoveAt(iIndex);
						break;
					}
				}
				oDriveDataDst.LinkSrcData = null;

				SetSelectLinkInfo(null);
				if (in_bFinish && RemovedLinkDataEvent != null)
				{
					RemovedLinkDataEvent(in_nChartPageNo, in_SrcLinkCommandData.Clone(), in_DstLinkCommandData.Clone());
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾕﾆｯﾄ定義移動
		/// </summary>
		/// <param name="in_nUnitRowNo">移動元ﾕﾆｯﾄ情報挿入ｲﾝﾃﾞｯｸｽ(操作直前)</param>
		/// <param name="in_nNewUnitRowNo">移動先ﾕﾆｯﾄ情報挿入ｲﾝﾃﾞｯｸｽ(操作直前)</param>
		public void SetUnitRowNo(Int32 in_nUnitRowNo, Int32 in_nNewUnitRowNo)
		{
			CUnitDefBase oUnitDef = null;
			try
			{
				// Both indices must lie in 0 to Count-1 and differ.
				if ((in_nUnitRowNo < 0) || (in_nUnitRowNo >= GetNewUnitRowNo()) ||
					(in_nNewUnitRowNo < 0) || (in_nNewUnitRowNo >= GetNewUnitRowNo()) ||
					(in_nUnitRowNo == in_nNewUnitRowNo))
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// Remove then Insert at the new index moves the unit. Rows A B C D with 0 moved to
				// 2 give B C A D. Only list order changes; unit numbers stay the same.
				oUnitDef = UnitDefList[in_nUnitRowNo];
				UnitDefList.RemoveAt(in_nUnitRowNo);
				UnitDefList.Insert(in_nNewUnitRowNo, oUnitDef);

				if (ModifyUnitRowNoEvent != null)
				{
					ModifyUnitRowNoEvent(in_nUnitRowNo, in_nNewUnitRowNo);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 開始位置を更新
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <param name="in_nUnitNo">ﾕﾆｯﾄ番号</param>
		/// <param name="in_dcStartSpeed">開始ｽﾋﾟｰﾄﾞ(mm/s)</param>
		/// <param name="in_dcStartPosition">開始位置(mm)</param>
		public void UpdateStartPositon(UnitTypes in_UnitType, Int32 in_nUnitNo, Decimal in_dcStartSpeed, Decimal in_dcStartPosition)
		{
			try
			{
				CServoUnitDef oServoUnit;
				// Only servo units qualify. A missing unit or a non-servo unit fails the as-cast
				// and raises PARAM_ERR.
				if ((oServoUnit = GetUnitDef(in_UnitType, in_nUnitNo) as CServoUnitDef) == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				oServoUnit.StartSpeed = in_dcStartSpeed;
				oServoUnit.StartPosition = in_dcStartPosition;
				// After the speed and position are stored, the unit's UpdateCommandStartPositions
				// is called with (0, 0), then ModifyStartPosition is raised.
				oServoUnit.UpdateCommandStartPositions(0, 0);

				if (ModifyStartPositionEvent != null)
				{
					ModifyStartPositionEvent(in_UnitType, in_nUnitNo);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ｻｰﾎﾞ関連のIO機器情報が使用されているか
		/// </summary>
		/// <param name="in_nStationNo">ｻｰﾎﾞｽﾃｰｼｮﾝ番号</param>
		/// <returns>true : 使用, false : 未使用</returns>
		public Boolean IsUsedServoIO(Int32 in_nStationNo)
		{
			Boolean bUsedInput = false;
			Boolean bUsedOutput = false;

			try
			{
				// Looks for a binding whose module id is "IOU_SERVO" and whose station matches,
				// checking input bindings first. A hit there skips the output scan.
				foreach (CBindInfo ioInfo in InputSignalBindList)
				{
					if ((ioInfo.ModuleId == "IOU_SERVO") && (ioInfo.StationNo == in_nStationNo))
					{
						bUsedInput = true;
						break;
					}
				}
				if (bUsedInput) { goto Exit_IsUsedServoIO; }

				foreach (CBindInfo ioInfo in OutputSignalBindList)
				{
					if ((ioInfo.ModuleId == "IOU_SERVO") && (ioInfo.StationNo == in_nStationNo))
					{
						bUsedOutput = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}

		Exit_IsUsedServoIO:
			return (bUsedInput || bUsedOutput);
		}
		/// <summary>
		/// 指定したﾄﾞﾗｲﾌﾞにおいて、指定位置への移動が可能か
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始位置</param>
		/// <param name="in_dcMovement">移動量</param>
		/// <param name="io_MoveDrives">移動するﾄﾞﾗｲﾌﾞ(Key = ﾕﾆｯﾄ位置)</param>
		/// <param name="io_CollisionDrives">衝突するﾄﾞﾗｲﾌﾞ(Key = ﾕﾆｯﾄ位置)</param>
		/// <returns>true : 可能, false : 不可</returns>
		private Boolean IsCanMoveDrive(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, Decimal in_dcMovement,
										ref Dictionary<Int32, List<CDriveDataBase>> io_MoveDrives, ref Dictionary<Int32, List<CDriveDataBase>> io_CollisionDrives)
		{
			// Works out whether shifting a drive by in_dcMovement, together with every drive
			// linked from it, would run into a neighbour on the same unit and page. Per unit row
			// it collects moved drives in io_MoveDrives and hit drives in io_CollisionDrives,
			// recursing through LinkDstDataList with the same movement. The result is false when
			// any collision list is non-empty.
			Boolean bCanMove = true;
			try
			{
				if (io_MoveDrives == null || io_CollisionDrives == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				// Zero movement returns true without recording anything.
				if (in_dcMovement == 0) { goto Exit_IsCanMoveDrive; }

				CUnitDefBase oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				Int32 iUnitRowNo = GetUnitRowNo(oUnitDef);
				CChartPageData oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CDriveDataBase oDriveData = GetDriveData(in_ChartPageInfo, in_dcStartTime);
				if (oDriveData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				// Leaving the chart range throws DriveChartOverException instead of returning
				// false. With a cap of 100, a drive ending at 98 moved by +5 throws.
				if (oDriveData.StartTime + in_dcMovement < 0 || oDriveData.EndTime + in_dcMovement > CCommonDef.Chart_Time_Max) { throw new DriveChartOverException(); }
				CDriveDataBase oHitDriveData;
				List<CDriveDataBase> oUnitDrives;
				if (in_dcMovement < 0)
				{
					// Moving earlier: the neighbour is the drive just before this one's start. It
					// is a hit when its end is at or after the new start; for example, a neighbour
					// ending at 8, a drive starting at 10 and a movement of -3 give a new start of
					// 7, and 8 >= 7 is a hit.
					oHitDriveData = CDriveDataBase.GetJustBeforDriveData(oChartPageData.DriveList, oDriveData.StartTime, true);
					if (oHitDriveData != null && oHitDriveData.EndTime < oDriveData.StartTime + in_dcMovement)
					{
						// When the neighbour is clear, a drive with a link source is checked once
						// more. Its source's end time, shifted by the movement, stands in for the
						// start, and if that falls at or before the neighbour's start, the
						// neighbour is still a hit.
						if (oDriveData.LinkSrcData != null)
						{	// 直ﾘﾝｸ情報の場合は、ﾘﾝｸ後の時間で比較
							Decimal dcHitTime = GetLinkTimerStartTime(in_ChartPageInfo.ChartPageNo, oDriveData);
							if (dcHitTime + in_dcMovement <= oHitDriveData.StartTime) { goto Exit_OverlapConfirmation; }
						}
						oHitDriveData = null;
					}
				}
				else
				{
					// Moving later: the neighbour is the drive just after this one's end. It is a
					// hit when the new end reaches its start, or, if that neighbour has a link
					// source, when the source's end time is at or before the moved start.
					oHitDriveData = CDriveDataBase.GetJustAfterDriveData(oChartPageData.DriveList, oDriveData.EndTime, true);
					if (oHitDriveData != null && oDriveData.EndTime + in_dcMovement < oHitDriveData.StartTime)
					{
						if (oHitDriveData.LinkSrcData != null)
						{	// 直ﾘﾝｸ情報の場合は、ﾘﾝｸ後の時間で比較
							Decimal dcHitTime = GetLinkTimerStartTime(in_ChartPageInfo.ChartPageNo, oHitDriveData);
							if (dcHitTime <= oDriveData.StartTime + in_dcMovement) { goto Exit_OverlapConfirmation; }
						}
						oHitDriveData = null;
					}
				}

			// A neighbour already recorded as moving on this unit row is moving as well, so it is
			// not a hit.
			Exit_OverlapConfirmation:
				if (oHitDriveData != null && io_MoveDrives.ContainsKey(iUnitRowNo))
				{
					oUnitDrives = io_MoveDrives[iUnitRowNo];
					if (oUnitDrives.IndexOf(oHitDriveData) >= 0) { oHitDriveData = null; }
				}

				// ﾄﾞﾗｲﾌﾞを移動ﾘｽﾄに設定
				if (!io_MoveDrives.ContainsKey(iUnitRowNo))
				{
					oUnitDrives = new List<CDriveDataBase>();
					io_MoveDrives[iUnitRowNo] = oUnitDrives;
				}
				else
				{
					oUnitDrives = io_MoveDrives[iUnitRowNo];
				}
				if (oUnitDrives.IndexOf(oDriveData) < 0)
				{
					oUnitDrives.Add(oDriveData);
				}

				// 衝突ﾘｽﾄの設定
				if (oHitDriveData != null)
				{
					if (!io_CollisionDrives.ContainsKey(iUnitRowNo))
					{
						oUnitDrives = new List<CDriveDataBase>();
						io_CollisionDrives[iUnitRowNo] = oUnitDrives;
					}
					else
					{
						oUnitDrives = io_CollisionDrives[iUnitRowNo];
					}
					if (oUnitDrives.IndexOf(oHitDriveData) < 0)
					{
						oUnitDrives.Add(oHitDriveData);
					}
				}

				// 既に衝突とされていたものが動かされるのであれば、衝突ﾘｽﾄから削除
				if (io_CollisionDrives.ContainsKey(iUnitRowNo))
				{
					// A drive recorded as a hit earlier in the recursion that now turns out to
					// move is taken off the collision list.
					oUnitDrives = io_CollisionDrives[iUnitRowNo];
					if (oUnitDrives.IndexOf(oDriveData) >= 0)
					{
						oUnitDrives.Remove(oDriveData);
					}
				}

				// 引き続きﾘﾝｸ先の衝突ﾁｪｯｸ
				foreach (CLinkCommandData item in oDriveData.LinkDstDataList)
				{
					ChartPageInfo stChartPageInfo = new ChartPageInfo();
					stChartPageInfo.UnitType = item.UnitType;
					stChartPageInfo.UnitNo = item.UnitNo;
					stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;
					// Recursion uses the same movement and shares both dictionaries. Its return
					// value is ignored because the scan below reads the shared collision lists.
					IsCanMoveDrive(stChartPageInfo, item.StartTime, in_dcMovement, ref io_MoveDrives, ref io_CollisionDrives);
				}

				foreach (List<CDriveDataBase> oCollisionDrive in io_CollisionDrives.Values)
				{
					if (oCollisionDrive.Count > 0)
					{
						bCanMove = false;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		Exit_IsCanMoveDrive:
			return bCanMove;
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの更新が可能か(指定した位置に挿入可能か)
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始位置</param>
		/// <param name="in_DriveData">ﾄﾞﾗｲﾌﾞ情報</param>
		/// <param name="out_bDriveChartOver">ﾄﾞﾗｲﾌﾞがﾁｬｰﾄを超えるか</param>
		/// <returns>true : 更新可能, false : 更新不可</returns>
		public Boolean IsCanUpdateDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, CDriveDataBase in_DriveData, out Boolean out_bDriveChartOver)
		{
			// Decides whether the drive at in_dcStartTime may be replaced by in_DriveData without
			// overlapping neighbours on its page. Its linked destinations shift by the change in
			// end time, so they are then checked through IsCanMoveDrive. out_bDriveChartOver is
			// set only when DriveChartOverException reaches this method; the edited drive's own
			// range check returns false without setting it.
			Boolean bCanUpdate = true;
			out_bDriveChartOver = false;
			try
			{
				// The edited drive itself must stay within 0 to Chart_Time_Max.
				if (in_DriveData.StartTime < 0 || in_DriveData.EndTime > CCommonDef.Chart_Time_Max)
				{
					bCanUpdate = false;
					goto Exit_IsCanUpdateDriveData;
				}

				Dictionary<Int32, List<CDriveDataBase>> oMoveDrives = new Dictionary<Int32, List<CDriveDataBase>>();
				Dictionary<Int32, List<CDriveDataBase>> oCollisionDrives = new Dictionary<Int32, List<CDriveDataBase>>();
				List<CDriveDataBase> oUnitDrives;

				CUnitDefBase oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				Int32 iUnitRowNo = GetUnitRowNo(oUnitDef);
				CChartPageData oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CDriveDataBase oDriveData = GetDriveData(in_ChartPageInfo, in_dcStartTime);
				if (oDriveData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

				// StartTimeの範囲内のずれ込みチェック
				if (oDriveData.StartTime > in_DriveData.StartTime)
				{
					// When the start moves earlier, the previous drive must end strictly before
					// the new start. A previous end of 9 refuses a new start of 9 and accepts 10.
					CDriveDataBase oEstimateDriveData = CDriveDataBase.GetJustBeforDriveData(oChartPageData.DriveList, oDriveData.StartTime, true);
					if (oEstimateDriveData != null)
					{
						if (oEstimateDriveData.EndTime >= in_DriveData.StartTime)
						{
							bCanUpdate = false;
							goto Exit_IsCanUpdateDriveData;
						}
					}
				}

				// EndTimeの範囲内のずれ込みチェック
				if (oDriveData.EndTime < in_DriveData.EndTime)
				{
					// When the end moves later, the next drive is a collision if the new end
					// reaches its start. A next drive with a link source is also a collision when
					// its source's end is at or before the new start.
					CDriveDataBase oHitDriveData = CDriveDataBase.GetJustAfterDriveData(oChartPageData.DriveList, oDriveData.EndTime, true);
					if (oHitDriveData != null && in_DriveData.EndTime < oHitDriveData.StartTime)
					{
						if (oHitDriveData.LinkSrcData != null)
						{	// 直ﾘﾝｸ情報の場合は、ﾘﾝｸ後の時間で比較
							Decimal dcHitTime = GetLinkTimerStartTime(in_ChartPageInfo.ChartPageNo, oHitDriveData);
							if (dcHitTime <= in_DriveData.StartTime) { goto Exit_IsCanUpdateDrive_Confirmation; }
						}
						oHitDriveData = null;
					}
				
				Exit_IsCanUpdateDrive_Confirmation:
					if (oHitDriveData != null)
					{	// 衝突するドライブ
						oUnitDrives = new List<CDriveDataBase>();
						oCollisionDrives[iUnitRowNo] = oUnitDrives;
						if (oUnitDrives.IndexOf(oHitDriveData) < 0)
						{
							oUnitDrives.Add(oHitDriveData);
						}
					}
				}

				// Linked destinations shift by the change in end time, not in start time. For
				// example, a drive at 10 to 20 edited to 10 to 24 moves its destinations by +4.
				Decimal dcMovement = in_DriveData.EndTime - oDriveData.EndTime;
				// With the end unchanged and no collision found, nothing further needs checking.
				if (dcMovement == 0 && oCollisionDrives.Count <= 0) { goto Exit_IsCanUpdateDriveData; }
				if (dcMovement < 0)
				{
					// When the end moves earlier and this drive has a link source, the source
					// drive must end no later than the new start.
					if (oDriveData.LinkSrcData != null)
					{	// ﾘﾝｸ元(直ﾘﾝｸ)の終了時刻より前には更新できない
						ChartPageInfo stChartPageInfo = new ChartPageInfo();
						stChartPageInfo.UnitType = oDriveData.LinkSrcData.UnitType;
						stChartPageInfo.UnitNo = oDriveData.LinkSrcData.UnitNo;
						stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;
						// ﾘﾝｸ元を取得
						CDriveDataBase oSrcDrive = GetDriveData(stChartPageInfo, oDriveData.LinkSrcData.StartTime);
						if (oSrcDrive == null)
						{
							CMAException.ThrowMAException(MAWErrorCode.NG);
						}
						if (oSrcDrive.EndTime > in_DriveData.StartTime)
						{
							bCanUpdate = false;
							goto Exit_IsCanUpdateDriveData;
						}
					}
				}

				// ドライブを移動リストに設定
				if (!oMoveDrives.ContainsKey(iUnitRowNo))
				{
					oUnitDrives = new List<CDriveDataBase>();
					oMoveDrives[iUnitRowNo] = oUnitDrives;
				}
				else
				{
					oUnitDrives = oMoveDrives[iUnitRowNo];
				}
				if (oUnitDrives.IndexOf(oDriveData) < 0)
				{
					oUnitDrives.Add(oDriveData);
				}

				// 引き続きリンク先の衝突チェック
				foreach (CLinkCommandData item in oDriveData.LinkDstDataList)
				{
					ChartPageInfo stChartPageInfo = new ChartPageInfo();
					stChartPageInfo.UnitType = item.UnitType;
					stChartPageInfo.UnitNo = item.UnitNo;
					stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;
					IsCanMoveDrive(stChartPageInfo, item.StartTime, dcMovement, ref oMoveDrives, ref oCollisionDrives);
				}

				foreach (List<CDriveDataBase> oCollisionDrive in oCollisionDrives.Values)
				{
					if (oCollisionDrive.Count > 0)
					{
						bCanUpdate = false;
						break;
					}
				}
			}
			catch (DriveChartOverException)
			{
				// Translates a drive running off the chart into a false result with the flag set.
				// In the shown code, this exception is thrown only by IsCanMoveDrive's range
				// check.
				out_bDriveChartOver = true;
				bCanUpdate = false;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			Exit_IsCanUpdateDriveData:
			return bCanUpdate;
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの更新が可能か(指定した位置に挿入可能か)
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始位置</param>
		/// <param name="in_DriveData">ﾄﾞﾗｲﾌﾞ情報</param>
		/// <returns>true : 更新可能, false : 更新不可</returns>
		public Boolean IsCanUpdateDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, CDriveDataBase in_DriveData)
		{
			Boolean bDriveChartOver;
			// Same check, with the chart-overrun flag discarded.
			return IsCanUpdateDriveData(in_ChartPageInfo, in_dcStartTime, in_DriveData, out bDriveChartOver);
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞ開始時刻を変更
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始時刻</param>
		/// <param name="in_dcMovement">移動量</param>
		/// <param name="in_bFinish">処理完了するか</param>
		private void MoveDrive(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, Decimal in_dcMovement, Boolean in_bFinish = true)
		{
			try
			{
				// Shifts a drive by in_dcMovement. The change is made on a clone through
				// UpdateStartTime and written back with _UpdateDriveData, which also repoints
				// partner link records. Every destination is then moved by the same amount,
				// recursively. This method does no range or collision check; those are in
				// IsCanMoveDrive.
				if (in_dcMovement == 0) { return; }
				CUnitDefBase oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CChartPageData oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CDriveDataBase oDriveData = GetDriveData(in_ChartPageInfo, in_dcStartTime);
				if (oDriveData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CDriveDataBase oClone = oDriveData.Clone();
				oClone.UpdateStartTime(oDriveData.StartTime + in_dcMovement, true);
				// The inner update and the recursive moves pass false, so only the outermost call
				// raises ModifyDriveData.
				_UpdateDriveData(in_ChartPageInfo, oDriveData.StartTime, oClone, false, false);
				foreach (CLinkCommandData item in oClone.LinkDstDataList)
				{
					ChartPageInfo stChartPageInfo = new ChartPageInfo();
					stChartPageInfo.UnitType = item.UnitType;
					stChartPageInfo.UnitNo = item.UnitNo;
					stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;
					MoveDrive(stChartPageInfo, item.StartTime, in_dcMovement, false);
				}

				if (in_bFinish && ModifyDriveDataEvent != null)
				{
					ModifyDriveDataEvent(in_ChartPageInfo, oClone, false);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞを更新(ｺﾒﾝﾄのみ)
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始時刻</param>
		/// <param name="in_DriveData">ﾄﾞﾗｲﾌﾞ情報</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void UpdateDriveComment(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, CDriveDataBase in_DriveData, Boolean in_bFinish = true)
		{
			try
			{
				// Passes in_bCommentOnly as true. No linked drives are shifted: only the record at
				// in_dcStartTime is replaced, and its partner records are repointed if its start
				// changed.
				_UpdateDriveData(in_ChartPageInfo, in_dcStartTime, in_DriveData, true, in_bFinish);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞｺﾏﾝﾄﾞを更新
		/// </summary>
		/// <param name="in_ChartPageInfo">ﾁｬｰﾄ情報</param>
		/// <param name="in_dcStartTime">ﾄﾞﾗｲﾌﾞ開始時刻</param>
		/// <param name="in_DriveData">ﾄﾞﾗｲﾌﾞ情報</param>
		/// <param name="in_bFinish">処理完了するか</param>
		public void UpdateDriveData(ChartPageInfo in_ChartPageInfo, Decimal in_dcStartTime, CDriveDataBase in_DriveData, Boolean in_bFinish = true)
		{
			try
			{
				CUnitDefBase oUnitDef = GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
				if (oUnitDef == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CChartPageData oChartPageData = oUnitDef.GetChartPageData(in_ChartPageInfo.ChartPageNo);
				if (oChartPageData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				CDriveDataBase oDriveData = GetDriveData(in_ChartPageInfo, in_dcStartTime);
				if (oDriveData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				// The replacement raises no event of its own. One ModifyDriveData is raised at the
				// end when in_bFinish is set.
				_UpdateDriveData(in_ChartPageInfo, oDriveData.StartTime, in_DriveData, false, false);
				Decimal dcMovement = in_DriveData.EndTime - oDriveData.EndTime;
				// Destinations shift by in_DriveData.EndTime minus oDriveData.EndTime, and only
				// when that differs from zero. For example, 24 - 20 moves every destination by +4.
				if (dcMovement != 0)
				{
					foreach (CLinkCommandData item in oDriveData.LinkDstDataList)
					{
						ChartPageInfo stChartPageInfo = new ChartPageInfo();
						stChartPageInfo.UnitType = item.UnitType;
						stChartPageInfo.UnitNo = item.UnitNo;
						stChartPageInfo.ChartPageNo = in_ChartPageInfo.ChartPageNo;
						MoveDrive(stChartPageInfo, item.StartTime, dcMovement, false);
					}
				}

				if (in_bFinish && ModifyDriveDataEvent != null)
				{
					ModifyDriveDataEvent(in_ChartPageInfo, in_DriveData, false);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		// バインド情報定義の設定メソッド群
		/// <summary>
		/// 指定したｼｽﾃﾑﾊﾞｲﾝﾄﾞ情報取得
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_strSignalId">信号ID</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ情報</returns>
		public CBindInfo GetSystemBindInfo(Boolean in_bInput, String in_strSignalId)
		{
			CBindInfo oBindInfo = null;
			try
			{
				// System signals are stored with an empty sub id.
				oBindInfo = GetBindInfo(in_bInput, SignalTypes.System, in_strSignalId, "");
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oBindInfo;
		}
		/// <summary>
		/// 指定したﾀｲﾑﾁｬｰﾄﾊﾞｲﾝﾄﾞ情報取得
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_strUnitName">ﾕﾆｯﾄ名</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ情報</returns>
		public CBindInfo GetTimeChartBindInfo(Boolean in_bInput, String in_strUnitName)
		{
			CBindInfo oBindInfo = null;
			try
			{
				// Chart bindings use the unit name as their signal id and an empty sub id.
				oBindInfo = GetBindInfo(in_bInput, SignalTypes.Chart, in_strUnitName, "");
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oBindInfo;
		}
		/// <summary>
		/// 指定したｻｰﾎﾞﾊﾞｲﾝﾄﾞ情報取得
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_strSignalId">信号ID</param>
		/// <param name="in_nStationNo">ｽﾃｰｼｮﾝ番号</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ情報</returns>
		public CBindInfo GetServoBindInfo(Boolean in_bInput, String in_strSignalId, Int32 in_nStationNo)
		{
			CBindInfo oBindInfo = null;
			try
			{
				// Servo bindings are System-type with the station number as text in the sub id;
				// station 2 gives sub id "2".
				oBindInfo = GetBindInfo(in_bInput, SignalTypes.System, in_strSignalId, in_nStationNo.ToString());
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oBindInfo;
		}
		/// <summary>
		/// 指定したﾊﾞｲﾝﾄﾞ情報取得
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_SignalType">信号種類</param>
		/// <param name="in_strSignalId">信号ID</param>
		/// <param name="in_strSignalSubId">信号ｻﾌﾞID</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ情報</returns>
		public CBindInfo GetBindInfo(Boolean in_bInput, SignalTypes in_SignalType, String in_strSignalId, String in_strSignalSubId)
		{
			CBindInfo oBindInfo = null;
			try
			{
				List<CBindInfo> oSrcBindList;
				// The flag picks the input or output list. The first binding matching type, id and
				// sub id is returned, or null when none does.
				if (in_bInput) { oSrcBindList = InputSignalBindList; }
				else { oSrcBindList = OutputSignalBindList; }

				foreach (CBindInfo bindInfo in oSrcBindList)
				{
					if ((bindInfo.SignalType == in_SignalType)
						&& (bindInfo.SignalId == in_strSignalId)
						&& (bindInfo.SignalSubId == in_strSignalSubId))
					{
						oBindInfo = bindInfo;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oBindInfo;
		}

		/// <summary>
		/// 指定したﾓｼﾞｭｰﾙのﾊﾞｲﾝﾄﾞ情報取得
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_strModuleId">ﾓｼﾞｭｰﾙID</param>
		/// <param name="in_nStationNo">ｽﾃｰｼｮﾝ番号</param>
		/// <param name="in_nSignalNo">信号番号</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ情報</returns>
		public List<CBindInfo> GetBindInfoByModule(Boolean in_bInput, String in_strModuleId, Int32 in_nStationNo, Int32? in_nSignalNo)
		{
			List<CBindInfo> oBindInfos = null;
			try
			{
				// Always returns a new list, empty when nothing matches. A null in_nSignalNo
				// matches every signal number of the module and station.
				oBindInfos = new List<CBindInfo>();

				List<CBindInfo> oSrcBindList;
				if (in_bInput) { oSrcBindList = InputSignalBindList; }
				else { oSrcBindList = OutputSignalBindList; }

				foreach (CBindInfo bindInfo in oSrcBindList)
				{
					if (bindInfo.ModuleId == in_strModuleId && bindInfo.StationNo == in_nStationNo)
					{
						if (in_nSignalNo == null || bindInfo.SignalNo == in_nSignalNo.Value)
						{
							oBindInfos.Add(bindInfo);
						}
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oBindInfos;
		}


		/// <summary>
		/// 指定したﾊﾞｲﾝﾄﾞ情報の削除
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_SignalType">信号種類</param>
		/// <param name="in_strSignalId">信号ID</param>
		/// <param name="in_strSignalSubId">信号ｻﾌﾞID</param>
		private void RemovedBindInfo(Boolean in_bInput, SignalTypes in_SignalType, String in_strSignalId, String in_strSignalSubId)
		{
			try
			{
				List<CBindInfo> oSrcBindList;
				if (in_bInput) { oSrcBindList = InputSignalBindList; }
				else { oSrcBindList = OutputSignalBindList; }
				// Removes only the first matching binding. A missing binding is a silent no-op.
				CBindInfo oBindInfo = GetBindInfo(in_bInput, in_SignalType, in_strSignalId, in_strSignalSubId);
				if (oBindInfo == null) { return; }
				oSrcBindList.Remove(oBindInfo);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}


		/// <summary>
		/// 指定したﾓｼﾞｭｰﾙがﾊﾞｲﾝﾄﾞ設定可能か判定
		/// </summary>
		/// <param name="in_bInput">入力信号フラグ</param>
		/// <param name="in_strModuleId">ﾓｼﾞｭｰﾙID</param>
		/// <param name="in_nStationNo">ｽﾃｰｼｮﾝ番号</param>
		/// <param name="in_nSignalNo">信号番号</param>
		/// <returns>true:ﾊﾞｲﾝﾄﾞ可能,false:ﾊﾞｲﾝﾄﾞ不可能</returns>
		public Boolean IsCanBindModule(Boolean in_bInput, String in_strModuleId, Int32 in_nStationNo, Int32 in_nSignalNo)
		{
			Boolean bCanBind = false;
			try
			{
				// A signal can be bound only when no binding in the chosen direction already uses
				// that module, station and signal number.
				List<CBindInfo> oCurrentBindInfos = GetBindInfoByModule(in_bInput, in_strModuleId, in_nStationNo, in_nSignalNo);
				if (oCurrentBindInfos.Count > 0)
				{
					// すでに使用されている
					goto Exit_PreCheck;
				}
				bCanBind = true;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		Exit_PreCheck:
			return bCanBind;
		}


		/// <summary>
		/// 空きｺﾝﾀｸﾄ信号の検索条件
		/// </summary>
		public struct FVCS_TargetInfo
		{
			/// <summary>
			/// Search criteria for FindVacantContactSignal. A null or empty DeviceId means the
			/// first module in the IOModule table, StationNo 0 means stations 1 to
			/// Device_StationNum, and SignalCount 0 means up to the module's maximum signal number.
			/// </summary>
			public Boolean IsInput;
			public String DeviceId;
			public UInt32 StationNo;
			public UInt32 StartSignalNo;
			public UInt32 SignalCount;
		}
		/// <summary>
		/// ﾊﾞｲﾝﾄﾞ可能なｺﾝﾀｸﾄ信号を見つける
		/// </summary>
		/// <param name="in_FindInfo">検索条件</param>
		/// <param name="in_nRequestNum">要求数</param>
		/// <returns>ﾊﾞｲﾝﾄﾞ可能なﾘｽﾄ</returns>
		public List<ContactSignalInfo> FindVacantContactSignal(FVCS_TargetInfo in_FindInfo, Int32 in_nRequestNum)
		{
			List<ContactSignalInfo> oFindInfo = null;
			DataTable oTableModule;
			String strModuleId = null;
			UInt32 Device_Max_SignalNo = 0;	// 機器ﾃｰﾌﾞﾙの信号数

			UInt32 unLastSignalNo = 0;	//調査終了信号番号

			try
			{
				// StartSignalNo is unsigned, so this rejects only 0; signal numbers start at 1.
				if (in_FindInfo.StartSignalNo <= 0) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				oFindInfo = new List<ContactSignalInfo>();

				// ﾓｼﾞｭｰﾙ一覧を取得
				oTableModule = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.IOModule, null);
				if (oTableModule == null || oTableModule.Rows.Count <= 0) { CMAException.ThrowMAException(MAWErrorCode.NG); }

				// ﾓｼﾞｭｰﾙ情報の取得
				for (Int32 iIndex = 0; iIndex < oTableModule.Rows.Count; iIndex++)
				{
					DataRow SrcRow = oTableModule.Rows[iIndex];
					// Without a DeviceId the first table row supplies the module. Otherwise the
					// row with the same ID does, and the break keeps the first match.
					if (in_FindInfo.DeviceId == null || in_FindInfo.DeviceId == "")
					{
						strModuleId = (String)SrcRow["ID"];
					}
					else if (in_FindInfo.DeviceId == (String)SrcRow["ID"])
					{
						strModuleId = in_FindInfo.DeviceId;
					}
					else { continue; }
					
					// 基本ﾃﾞｰﾀ設定
					if (in_FindInfo.IsInput)
					{
						// The module's signal maximum for the chosen direction bounds the search.
						// The unboxing cast requires a UInt32 column value.
						Device_Max_SignalNo = (System.UInt32)SrcRow["InputSignalMax"];
					}
					else
					{
						Device_Max_SignalNo = (System.UInt32)SrcRow["OutputSignalMax"];
					}
					break;
				}
				// No row matched the given DeviceId.
				if (strModuleId == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

				// 検索範囲ﾁｪｯｸ
				if (in_FindInfo.StationNo > Device_StationNum) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				if (in_FindInfo.StartSignalNo <= 0) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				// With SignalCount 0 the range runs to the module's maximum. Otherwise it covers
				// StartSignalNo to StartSignalNo+SignalCount-1 and must not pass the maximum;
				// start 5 with count 4 covers 5 to 8.
				if (in_FindInfo.SignalCount == 0)
				{
					unLastSignalNo = Device_Max_SignalNo;
				}
				else
				{
					unLastSignalNo = in_FindInfo.StartSignalNo + in_FindInfo.SignalCount - 1;
					if (unLastSignalNo > Device_Max_SignalNo) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				}

				// The range must be at least as long as the request. Start 5 with 3 requested
				// needs a last signal number of at least 7.
				if (in_FindInfo.StartSignalNo + in_nRequestNum - 1 > unLastSignalNo) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

				UInt32 unStationNo = (in_FindInfo.StationNo == 0) ? 1 : in_FindInfo.StationNo;
				// Stations are scanned in order, and within each station the signals ascend. Free
				// signals are collected until in_nRequestNum are found, so the list can be shorter
				// when too few are free. A fixed station runs once, because incrementing it makes
				// the condition false.
				while ((in_FindInfo.StationNo == 0) ? (unStationNo <= Device_StationNum) : (in_FindInfo.StationNo == unStationNo))
				{
					for (UInt32 unSignalNo = in_FindInfo.StartSignalNo; unSignalNo <= unLastSignalNo; unSignalNo++)
					{
						if (IsCanBindModule(in_FindInfo.IsInput, strModuleId, (Int32)unStationNo, (Int32)unSignalNo))
						{
							ContactSignalInfo Info = new ContactSignalInfo();
							Info.ModuleId = strModuleId;
							Info.StationNo = (Int32)unStationNo;
							Info.SignalNo = (Int32)unSignalNo;
							oFindInfo.Add(Info);
							if (oFindInfo.Count >= in_nRequestNum) { break; }
						}
					}
					// Leaves the station loop as soon as the inner loop has filled the request.
					if (oFindInfo.Count >= in_nRequestNum) { break; }
					unStationNo++;	// ｽﾃｰｼｮﾝの変更
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oFindInfo;
		}


		/// <summary>
		/// ﾊﾞｲﾝﾄﾞ情報を更新
		/// </summary>
		/// <param name="in_Input">入力信号フラグ</param>
		/// <param name="in_BindInfo">ﾊﾞｲﾝﾄﾞ情報</param>
		public void UpdateBindInfo(Boolean in_Input, CBindInfo in_BindInfo)
		{
			try
			{
				List<CBindInfo> oSrcBindList;
				if (in_Input) { oSrcBindList = InputSignalBindList; }
				else { oSrcBindList = OutputSignalBindList; }

				// Replaces any binding with the same signal type, id and sub id in the chosen
				// list. An empty ModuleId unbinds: the old entry is removed and nothing is added.
				RemovedBindInfo(in_Input, in_BindInfo.SignalType, in_BindInfo.SignalId, in_BindInfo.SignalSubId);
				// The caller's object is stored as is, not a copy. The event below fires whether a
				// binding was added or only removed.
				if (in_BindInfo.ModuleId != "") { oSrcBindList.Add(in_BindInfo); }

				if (ModifyBindInfoEvent != null)
				{
					ModifyBindInfoEvent(in_Input, in_BindInfo);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ユニット数取得
		/// </summary>
		/// <param name="in_UnitType">ﾕﾆｯﾄ種類</param>
		/// <returns>ユニット数</returns>
		public Int32 GetUnitNum(UnitTypes in_UnitType)
		{
			Int32 iUnitNum = 0;
			try
			{
				// Counts units of the type in UnitDefList.
				foreach (CUnitDefBase item in UnitDefList)
				{
					if (item.UnitType == in_UnitType)
					{
						iUnitNum++;
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return iUnitNum;
		}
		/// <summary>
		/// 指定ﾕﾆｯﾄのﾄﾞﾗｲﾌﾞﾃﾞｰﾀのﾃﾞﾌｫﾙﾄ値を取得
		/// </summary>
		/// <param name="in_UnitType">ユニット種類</param>
		/// <param name="in_nUnitNo">ﾕﾆｯﾄ番号</param>
		/// <returns>ﾄﾞﾗｲﾌﾞﾃﾞｰﾀ</returns>
		public CDriveDataBase GetDefaultDriveData(UnitTypes in_UnitType, Int32 in_nUnitNo)
		{
			CDriveDataBase oDriveData = null;
			try
			{
				// The default comes from the unit itself. A missing unit raises PARAM_ERR.
				CUnitDefBase oUnitDef = GetUnitDef(in_UnitType, in_nUnitNo);
				if (oUnitDef == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				oDriveData = oUnitDef.GetDefaultDriveData();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oDriveData;
		}
		/// <summary>
		/// ﾀｲﾑﾁｬｰﾄ補正時間の変更通知を発生
		/// </summary>
		public void RaiseChartCycleOffsetChangedEvent()
		{
			try
			{
				// Raises ChartCycleOffsetChanged with the current offset without changing it, so
				// subscribers are notified even when SetChartCycleOffset would have returned
				// early.
				if (ChartCycleOffsetChangedEvent != null)
				{
					ChartCycleOffsetChangedEvent(ChartCycleOffset);
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// ﾘﾝｸﾀｲﾏﾊﾟﾗのﾀｲﾏ値を取得
		/// </summary>
		/// <param name="in_nChartPageNo">ﾁｬｰﾄﾍﾟｰｼﾞ番号</param>
		/// <param name="in_SrcCommandData">ﾘﾝｸ元の設定ﾃﾞｰﾀ</param>
		/// <param name="in_DstCommandData">ﾘﾝｸ先の設定ﾃﾞｰﾀ</param>
		/// <returns>ﾘﾝｸﾀｲﾏﾊﾟﾗのﾀｲﾏ値</returns>
		public Decimal GetLinkTimer(Int32 in_nChartPageNo, CLinkCommandData in_SrcCommandData, CLinkCommandData in_DstCommandData)
		{
			Decimal dcTimer = 0;
			try
			{
				// ﾘﾝｸ元ﾄﾞﾗｲﾌﾞ情報
				ChartPageInfo stChartPageInfoSrc = new ChartPageInfo();
				stChartPageInfoSrc.ChartPageNo = in_nChartPageNo;
				stChartPageInfoSrc.UnitType = in_SrcCommandData.UnitType;
				stChartPageInfoSrc.UnitNo = in_SrcCommandData.UnitNo;
				// Both drives are looked up on the same chart page. Either one missing raises
				// PARAM_ERR.
				CDriveDataBase oDriveDataSrc = GetDriveData(stChartPageInfoSrc, in_SrcCommandData.StartTime);
				if (oDriveDataSrc == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}
				// ﾘﾝｸ先ﾄﾞﾗｲﾌﾞ情報
				ChartPageInfo stChartPageInfoDst = new ChartPageInfo();
				stChartPageInfoDst.ChartPageNo = in_nChartPageNo;
				stChartPageInfoDst.UnitType = in_DstCommandData.UnitType;
				stChartPageInfoDst.UnitNo = in_DstCommandData.UnitNo;
				CDriveDataBase oDriveDataDst = GetDriveData(stChartPageInfoDst, in_DstCommandData.StartTime);
				if (oDriveDataDst == null)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// ﾀｲﾏﾊﾟﾗのﾀｲﾏ値を求める
				dcTimer = oDriveDataDst.StartTime - oDriveDataSrc.EndTime;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return dcTimer;
		}
		/// <summary>
		/// 指定したﾄﾞﾗｲﾌﾞの直ﾘﾝｸを考慮した開始時間を取得
		/// </summary>
		/// <param name="in_nChartPageNo">ﾁｬｰﾄﾍﾟｰｼﾞ番号</param>
		/// <param name="in_DriveData">比較するﾄﾞﾗｲﾌﾞ</param>
		/// <returns>ﾘﾝｸ元の終了時間(ﾘﾝｸ元が無い場合はﾄﾞﾗｲﾌﾞの開始時間)</returns>
		private Decimal GetLinkTimerStartTime(Int32 in_nChartPageNo, CDriveDataBase in_DriveData)
		{
			Decimal dcStartTime = 0;
			try
			{
				if (in_DriveData == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }
				// Effective start for gap checks. It is the drive's own start when it has no link
				// source or the source drive is not found; otherwise it is the source's end. A
				// drive at 15 linked from a source ending at 12 yields 12.
				dcStartTime = in_DriveData.StartTime;
				if (in_DriveData.LinkSrcData == null) { goto Exit_GetLinkTimerStartTime; }
				ChartPageInfo stChartPageInfoSrc = new ChartPageInfo();
				stChartPageInfoSrc.ChartPageNo = in_nChartPageNo;
				stChartPageInfoSrc.UnitType = in_DriveData.LinkSrcData.UnitType;
				stChartPageInfoSrc.UnitNo = in_DriveData.LinkSrcData.UnitNo;
				CDriveDataBase oDriveDataSrc = GetDriveData(stChartPageInfoSrc, in_DriveData.LinkSrcData.StartTime);
				if (oDriveDataSrc == null) { goto Exit_GetLinkTimerStartTime; }
				dcStartTime = oDriveDataSrc.EndTime;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		Exit_GetLinkTimerStartTime:
			return dcStartTime;
		}
		#endregion // 公開メソッド

		#region デリゲート定義
		/// <summary>
		/// ﾀｲﾑｽｹｰﾙ、表示倍率の変更
		/// </summary>
		public event ScaleChangedEventHandler ScaleChanged
		{
			// Each public event forwards add and remove to its private delegate field, so raise
			// sites invoke those fields directly.
			add { ScaleChangedEvent += value; }
			remove { ScaleChangedEvent -= value; }
		}
		public delegate void ScaleChangedEventHandler(TimeScales in_TimeScale, Decimal in_dcViewScale);
		/// <summary>
		/// ﾁｬｰﾄ幅固定
		/// </summary>
		public event IsFitChangedEventHandler IsFitChanged
		{
			add { IsFitChangedEvent += value; }
			remove { IsFitChangedEvent -= value; }
		}
		public delegate void IsFitChangedEventHandler(Boolean in_bIsFit);
		/// <summary>
		/// 自動ﾓｰﾄﾞのﾀｲﾑｱｳﾄ変更
		/// </summary>
		public event CommandTimeOutChangedEventHandler CommandTimeOutChanged
		{
			add { CommandTimeOutChangedEvent += value; }
			remove { CommandTimeOutChangedEvent -= value; }
		}
		public delegate void CommandTimeOutChangedEventHandler(Decimal in_dcCommandTimeOut);
		/// <summary>
		/// 繰り返し回数の変更
		/// </summary>
		public event ChartRepeatCountChangedEventHandler ChartRepeatCountChanged
		{
			add { ChartRepeatCountChangedEvent += value; }
			remove { ChartRepeatCountChangedEvent -= value; }
		}
		public delegate void ChartRepeatCountChangedEventHandler(ChartRepeatTypes in_ChartRepeatType, UInt32 in_unChartRepeatCount);
		/// <summary>
		/// ﾀｲﾑﾁｬｰﾄ補正時間の変更
		/// </summary>
		public event ChartCycleOffsetChangedEventHandler ChartCycleOffsetChanged
		{
			add { ChartCycleOffsetChangedEvent += value; }
			remove { ChartCycleOffsetChangedEvent -= value; }
		}
		public delegate void ChartCycleOffsetChangedEventHandler(Decimal in_dcOffset);
		/// <summary>
		/// ﾎｰﾙﾄﾞﾀｲﾑの変更
		/// </summary>
		public event ModifyHoldTimesEventHandler HoldTimesModified
		{
			add { ModifyHoldTimesEvent += value; }
			remove { ModifyHoldTimesEvent -= value; }
		}
		public delegate void ModifyHoldTimesEventHandler();
		/// <summary>
		/// Target軸の変更
		/// </summary>
		public event TargetAxisChangedEventHandler TargetAxisChanged
		{
			add { TargetAxisChangedEvent += value; }
			remove { TargetAxisChangedEvent -= value; }
		}
		public delegate void TargetAxisChangedEventHandler(CTargetAxis in_TargetAxis);
		/// <summary>
		/// OverRide変更
		/// </summary>
		public event OverRideChangedEventHandler OverRideChanged
		{
			add { OverRideChangedEvent += value; }
			remove { OverRideChangedEvent -= value; }
		}
		public delegate void OverRideChangedEventHandler();
		/// <summary>
		/// 選択情報設定ｲﾍﾞﾝﾄ
		/// </summary>
		public event SelectInfoChangedEventHandler SelectInfoChanged
		{
			add { SelectInfoChangedEvent += value; }
			remove { SelectInfoChangedEvent -= value; }
		}
		public delegate void SelectInfoChangedEventHandler(SelectDriveInfo? in_SelectDriveInfo, SelectLinkInfo? in_SelectLinkInfo);

		/// <summary>
		/// ﾕﾆｯﾄ追加
		/// </summary>
		public event AppendUnitDefEventHandler AppendUnitDef
		{
			add { AppendUnitDefEvent += value; }
			remove { AppendUnitDefEvent -= value; }
		}
		public delegate void AppendUnitDefEventHandler(Int32 in_nRowNo, CUnitDefBase in_UnitDef);
		/// <summary>
		/// ﾕﾆｯﾄ削除前
		/// </summary>
		public event RemoveUnitDefEventHandler PreRemoveUnitDef
		{
			// Both removal events receive the row index the unit had before removal.
			add { PreRemoveUnitDefEvent += value; }
			remove { PreRemoveUnitDefEvent -= value; }
		}
		/// <summary>
		/// ﾕﾆｯﾄ削除後
		/// </summary>
		public event RemoveUnitDefEventHandler RemovedUnitDef
		{
			add { RemovedUnitDefEvent += value; }
			remove { RemovedUnitDefEvent -= value; }
		}
		public delegate void RemoveUnitDefEventHandler(Int32 in_nRowNo, CUnitDefBase in_UnitDef);
		/// <summary>
		/// ﾕﾆｯﾄ定義情報更新
		/// </summary>
		public event ModifyUnitDefInfoEventHandler ModifyUnitDefInfo
		{
			add { ModifyUnitDefInfoEvent += value; }
			remove { ModifyUnitDefInfoEvent -= value; }
		}
		public delegate void ModifyUnitDefInfoEventHandler(Int32 in_nRowNo, CUnitDefBase in_UnitDef);
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの挿入
		/// </summary>
		public event InsertedDriveDataEventHandler InsertedDriveData
		{
			add { InsertedDriveDataEvent += value; }
			remove { InsertedDriveDataEvent -= value; }
		}
		public delegate void InsertedDriveDataEventHandler(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData);
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの削除
		/// </summary>
		public event RemovedDriveDataEventHandler RemovedDriveData
		{
			add { RemovedDriveDataEvent += value; }
			remove { RemovedDriveDataEvent -= value; }
		}
		public delegate void RemovedDriveDataEventHandler(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData);
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞﾃﾞｰﾀの更新
		/// </summary>
		public event ModifyDriveDataEventHandler ModifyDriveData
		{
			add { ModifyDriveDataEvent += value; }
			remove { ModifyDriveDataEvent -= value; }
		}
		/// <summary>
		/// in_bCommentOnly is true only when the change comes from UpdateDriveComment.
		/// </summary>
		public delegate void ModifyDriveDataEventHandler(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData, Boolean in_bCommentOnly);
		/// <summary>
		/// ﾘﾝｸ情報作成
		/// </summary>
		public event CreatedLinkDataEventHandler CreatedLinkData
		{
			add { CreatedLinkDataEvent += value; }
			remove { CreatedLinkDataEvent -= value; }
		}
		public delegate void CreatedLinkDataEventHandler(Int32 in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData);
		/// <summary>
		/// ﾘﾝｸ情報削除
		/// </summary>
		public event RemovedLinkDataEventHandler RemovedLinkData
		{
			add { RemovedLinkDataEvent += value; }
			remove { RemovedLinkDataEvent -= value; }
		}
		public delegate void RemovedLinkDataEventHandler(Int32 in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData);
		/// <summary>
		/// ﾘﾝｸ情報更新
		/// </summary>
		public delegate void ModifyLinkDataEventHandler(Int32 in_nChartPageNo, CLinkCommandData in_SrcLinkCommandData, CLinkCommandData in_DstLinkCommandData);
		/// <summary>
		/// ﾕﾆｯﾄ挿入位置更新
		/// </summary>
		public event ModifyUnitRowNoEventHandler ModifyUnitRowNo
		{
			add { ModifyUnitRowNoEvent += value; }
			remove { ModifyUnitRowNoEvent -= value; }
		}
		/// <summary>
		/// Receives the indices given to SetUnitRowNo: the old row and the row the unit now
		/// occupies.
		/// </summary>
		public delegate void ModifyUnitRowNoEventHandler(Int32 in_nOldUnitRowNo, Int32 in_nNewUnitRowNo);
		/// <summary>
		/// 開始位置情報更新
		/// </summary>
		public event ModifyStartPositionEventHandler ModifyStartPosition
		{
			add { ModifyStartPositionEvent += value; }
			remove { ModifyStartPositionEvent -= value; }
		}
		public delegate void ModifyStartPositionEventHandler(UnitTypes in_UnitType, Int32 in_nUnitNo);
		/// <summary>
		/// ﾊﾞｲﾝﾄﾞ情報更新
		/// </summary>
		public event ModifyBindInfoEventHandler ModifyBindInfo
		{
			add { ModifyBindInfoEvent += value; }
			remove { ModifyBindInfoEvent -= value; }
		}
		public delegate void ModifyBindInfoEventHandler(Boolean in_Input, CBindInfo in_BindInfo);
		#endregion // デリゲート定義
	}
}
