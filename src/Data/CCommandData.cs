/*
 * Holds one servo move command on a chart: its timing (start, end, acceleration end, deceleration
 * start) and its motion (reference and corrected speed, signed movement, acceleration,
 * deceleration, start position). End position, drive time and acceleration end time are computed
 * from stored values rather than kept. Copying, cloning and time shifting extend the
 * CDriveDataBase routines with these fields. ConvertList filters a mixed drive list down to move
 * commands.
 */
using System;
using System.Collections.Generic;

using MAWorks.Function.Common;

namespace MAWorks.Data
{
	/// <summary>
	/// ｻｰﾎﾞﾕﾆｯﾄの移動指令ﾃﾞｰﾀ
	/// (速度ﾌﾟﾛﾌｧｲﾙはCCommon.GetVelocityPlotDataで算出する)
	/// </summary>
	public class CCommandData : CDriveDataBase
	{
		#region 公開プロパティー
		/// <summary> 減速開始時刻[秒] </summary>
		public Decimal DecStartTime { get; set; }
		/// <summary> 指令速度(ﾕｰｻﾞ指定値) </summary>
		public Decimal SpeedReference { get; set; }
		/// <summary> 補正速度(実際に指令する速度) </summary>
		public Decimal CorrectionSpeed { get; set; }
		/// <summary> 移動量(符号付き) </summary>
		public Decimal Movement { get; set; }
		/// <summary> 加速時間[秒] </summary>
		public Decimal AccelerationTime { get; set; }
		/// <summary> 減速時間[秒] </summary>
		public Decimal DecelerationTime { get; set; }
		/// <summary> 加速度 </summary>
		public Decimal Acceleration { get; set; }
		/// <summary> 減速度 </summary>
		public Decimal Deceleration { get; set; }
		/// <summary> (一時情報)指令開始位置(直前の指令の終了位置、先頭はﾕﾆｯﾄの開始位置) </summary>
		public Decimal StartPosition { get; set; }

		/// <summary> 指令終了位置(開始位置＋移動量) </summary>
		public Decimal EndPosition
		{
			// Computed each time: StartPosition 10 with Movement -3 gives 7, so a negative
			// movement moves backwards.
			get { return this.StartPosition + this.Movement; }
		}
		/// <summary> 駆動時間[秒](開始～終了) </summary>
		public Decimal DriveTime
		{
			// For example, start 1.20 and end 2.00 give 0.80.
			get { return this.EndTime - this.StartTime; }
		}
		/// <summary> 加速終了時刻[秒] </summary>
		public Decimal AccEndTime
		{
			// For example, start 1.00 with an acceleration time of 0.25 gives 1.25.
			get { return this.StartTime + this.AccelerationTime; }
		}
		#endregion 公開プロパティー

		#region コンストラクタ
		/// <summary>
		/// ﾃﾞｰﾀの初期化
		/// </summary>
		public CCommandData()
		{
			this.DecStartTime = 0;
			this.SpeedReference = 0;
			this.CorrectionSpeed = 0;
			this.Movement = 0;
			this.AccelerationTime = 0;
			this.DecelerationTime = 0;
			this.Acceleration = 0;
			this.Deceleration = 0;
			this.StartPosition = 0;
		}
		#endregion コンストラクタ

		#region 公開メソッド
		/// <summary>
		/// 複製の作成
		/// </summary>
		/// <returns>複製</returns>
		public override CDriveDataBase Clone()
		{
			CCommandData oClone = null;
			try
			{
				oClone = new CCommandData();
				// Passing true gives the clone its own cloned link source and destinations; this
				// method's default of false would leave it without links.
				oClone.CopyDriveDataInfo(this, true);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oClone;
		}

		/// <summary>
		/// 指令情報のｺﾋﾟｰ(既定ではﾘﾝｸ情報を除く。ﾃﾞﾌｫﾙﾄ指令のﾃﾝﾌﾟﾚｰﾄ用)
		/// </summary>
		/// <param name="in_CommandData">ｺﾋﾟｰ元</param>
		/// <param name="in_bCopyLink">true:ﾘﾝｸ情報もｺﾋﾟｰする(複製)</param>
		public void CopyDriveDataInfo(CCommandData in_CommandData, Boolean in_bCopyLink = false)
		{
			try
			{
				// The base part is copied first. With in_bCopyLink false, the copy gets no link
				// source and an empty destination list, which suits a template command; note that
				// this default is false while the base default is true.
				this.CopyDriveDataBaseInfo(in_CommandData, in_bCopyLink);
				this.DecStartTime = in_CommandData.DecStartTime;
				this.SpeedReference = in_CommandData.SpeedReference;
				this.CorrectionSpeed = in_CommandData.CorrectionSpeed;
				this.Movement = in_CommandData.Movement;
				this.AccelerationTime = in_CommandData.AccelerationTime;
				this.DecelerationTime = in_CommandData.DecelerationTime;
				this.Acceleration = in_CommandData.Acceleration;
				this.Deceleration = in_CommandData.Deceleration;
				this.StartPosition = in_CommandData.StartPosition;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 開始時刻を変更する(減速開始時刻、終了時刻も同じだけ移動する)
		/// </summary>
		/// <param name="in_dcStartTime">変更後の開始時刻[秒]</param>
		/// <param name="in_bAdjust">true:開始時刻をﾁｬｰﾄの最小単位(0.01秒)に丸める</param>
		public override void UpdateStartTime(Decimal in_dcStartTime, Boolean in_bAdjust = true)
		{
			try
			{
				// The old start is captured before the base call because the base may round the
				// new start, so DecStartTime moves by the shift actually made.
				Decimal dcBefStartTime = this.StartTime;
				base.UpdateStartTime(in_dcStartTime, in_bAdjust);
				// For example, with StartTime 1.00 and DecStartTime 1.50, if the base moves the
				// start to 2.00, DecStartTime becomes 2.50 and keeps its offset from the start, as
				// EndTime does in the base.
				this.DecStartTime += this.StartTime - dcBefStartTime;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}
		#endregion 公開メソッド

		#region 静的メソッド
		/// <summary>
		/// ﾄﾞﾗｲﾌﾞ一覧から移動指令ﾃﾞｰﾀの一覧を作成
		/// </summary>
		/// <param name="in_DriveList">ﾄﾞﾗｲﾌﾞ一覧</param>
		/// <returns>移動指令ﾃﾞｰﾀ一覧(移動指令以外は含まない)</returns>
		public static List<CCommandData> ConvertList(List<CDriveDataBase> in_DriveList)
		{
			List<CCommandData> oRetList = null;
			try
			{
				oRetList = new List<CCommandData>();
				foreach (CDriveDataBase item in in_DriveList)
				{
					// Other drive types, such as signal data, are skipped. Matching items are
					// added as the same objects, not copies, and list order is kept.
					CCommandData oCommandData = item as CCommandData;
					if (oCommandData != null)
					{
						oRetList.Add(oCommandData);
					}
				}
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
			return oRetList;
		}
		#endregion 静的メソッド
	}
}
