/*
 * A value type holding the manual-operation screen settings for jog, step and homing.
 * SetDefaultData loads every field from the first row of the ServoUnitMotorManualDefault master
 * query. It leaves the struct untouched when no project is open and raises NG when the query
 * returns nothing. Because this is a struct, calling SetDefaultData on a copy updates only that
 * copy.
 */
using System;
using System.Linq;
using MAWorks.Function;
using MAWorks.Function.Common;
using System.Data;
using MAWorks.Function.Define;

namespace MAWorks.Data
{
	/// <summary>
	/// 手動操作画面パラメータ構造体
	/// </summary>
	public struct ManualOpePrm
	{
		/// <summary>
		/// Speed and distance fields are unboxed straight from decimal columns of the default row.
		/// </summary>
		public decimal JOGSpeed;
		public decimal STEPSpeed;
		public decimal STEPDistance_P;
		public decimal STEPDistance_N;
		/// <summary>
		/// The two enum fields are unboxed from the row, so the stored column type has to match the
		/// enum's underlying type.
		/// </summary>
		public HomingType HomingType;
		public HomingDirection HomingDirection;
		public decimal HomingSpeed;
		public decimal ApproachSpeed;
		public decimal CreepSpeed;
		public decimal HomingDistance;

		/// <summary>
		/// 初期化
		/// </summary>
		public void SetDefaultData()
		{
			try
			{
				// プロジェクトが開いてない場合、処理を返す
				if (CData.GetInstance().ProjectData == null)
				{
					// Returning here keeps the current values, which are all zero for a freshly
					// created struct.
					return;
				}

				// サーボユニットモーター関連情報を取得する
				System.Data.DataTable tblDefalut = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoUnitMotorManualDefault, null);

				// 0行以下の場合、以下のエラーを返す
				if (tblDefalut == null || tblDefalut.Rows.Count <= 0)
				{
					// Covers both a null result and an empty table. Only row 0 is read afterwards,
					// so any extra rows are ignored.
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}
				
				// サーボユニットモーター関連情報のデフォルト値
				DataRow drDefault = tblDefalut.Rows[0];

				// JOG速度を設定する
				JOGSpeed = (decimal)drDefault["JOGSpeed"];
				
				// STEP速度を設定する
				STEPSpeed  = (decimal)drDefault["STEPSpeed"];
				
				// STEPデフォルト移動量（+）を設定する
				STEPDistance_P = (decimal)drDefault["STEPDistP"];
				
				// STEPデフォルト移動量（-）を設定する
				STEPDistance_N = (decimal)drDefault["STEPDistN"];

				// 原点復帰モードを設定する
				HomingType = (HomingType)drDefault["Homingtype"];
				
				// 原点復帰引込方向を設定する
				HomingDirection = (HomingDirection)drDefault["Homingdirection"];

				// 原点復帰速度を設定する
				HomingSpeed = (decimal)drDefault["HOMESpeed"];

				// 原点復帰接近速度を設定する
				ApproachSpeed = (decimal)drDefault["AprSpeed"];

				// 原点復帰クリープ速度を設定する
				CreepSpeed = (decimal)drDefault["CrpSpeed"];

				// 原点復帰デフォルト移動量を設定する
				HomingDistance = (decimal)drDefault["Homingdist"];
			}
			catch (Exception ex)
			{
				// A cast failure from a missing column, DBNull or a mismatched column type also
				// arrives here.
				CMAException.ThrowException(ex);
			}

		}
	}
}
