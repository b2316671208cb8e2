/*
 * Holds a servo axis unit's settings (motion, stroke, acceleration, OT signals, manual operation)
 * plus caches derived from its command tables, keyed by chart page number: min/max command end
 * positions and the largest correction speed. Command start positions are chained, so each command
 * starts where the previous one ended and the first starts at StartPosition. The min/max cache is
 * rebuilt right after chaining because it is computed from those positions. UpdateCommandTempInfo
 * runs the chaining and the speed update, and is called when a page's drive list changes and after
 * cloning. CopyUnitDefInfo re-chains when StartPosition changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Function.Define;

namespace MAWorks.Data {
	/// <summary>
	/// サーボユニットの各ユニット定義クラス
	/// </summary>
	public class CServoUnitDef : CUnitDefBase {
		#region フィールド

		/// <summary>サーボポートNo.（-1が選択なし）</summary>
		public int StationNo;
		/// <summary>モータ機種（回転形、直線形）</summary>
		public MotorTypes MotorType;
		/// <summary>指令速度単位（mm/s、rev/min、pulse/s）</summary>
		public CommandUnits CommandUnit;
		/// <summary>送りピッチ（機械系1回転あたりの移動量）</summary>
		public decimal Pitch;
		/// <summary>+側ストローク</summary>
		public decimal PStroke;
		/// <summary>-側ストローク</summary>
		public decimal NStroke;
		/// <summary>減速比（分子）</summary>
		public int ReducationNum;
		/// <summary>減速比（分母）</summary>
		public int ReducationDen;
		/// <summary>正負OT信号使用FLAG（使用/未使用）</summary>
		public bool IsUseServoIO;
		/// <summary>正負OT信号状態設定</summary>
		public OTSettings OTSetting;
		/// <summary>指令速度ベース値（指令テーブルの初期値）</summary>
		public decimal OrderSpeed;
		/// <summary>平均化フィルタ時定数</summary>
		public decimal AVGFilterTime;
		/// <summary>加減速時間単位</summary>
		public AccelerationUnits AccelerationUnit;
		/// <summary>加速時間</summary>
		public decimal AccTime;
		/// <summary>減速時間</summary>
		public decimal DecTime;
		/// <summary>加速度</summary>
		public decimal Acceleration;
		/// <summary>減速度</summary>
		public decimal Deceleration;
		/// <summary>位置決め完了に使用するパラメータ位置決め完了整定幅</summary>
		public decimal PSetWidth;
		/// <summary>開始位置</summary>
		public decimal StartPosition;
		/// <summary>初速度</summary>
		public decimal StartSpeed;
		/// <summary>サーボ軸状態表示フラグ（ON：表示／OFF：非表示）</summary>
		public bool IsShowPosition;
		/// <summary>デフォルト指令テーブルデータ情報の保持用</summary>
		private CCommandData _DefaultCommandData;
        /// <summary>
        /// Manual operation parameters; SetDefaultData replaces this with a new instance before
        /// loading that instance's defaults.
        /// </summary>
        public ManualOpePrm ManualOperationParam;

		/// <summary>デフォルト指令テーブルデータ情報</summary>
		public CCommandData DefaultCommandData {
			get {
				// The getter builds a new command object on every call, so callers can change the
				// result without touching the stored template.
				CCommandData _CommandData = new CCommandData();
				if (this._DefaultCommandData != null) {
					_CommandData.CopyDriveDataInfo(this._DefaultCommandData);
				} else {
					// With no stored template a command is computed from the velocity settings,
					// passing 0 and Pitch * 10 (100 with the default pitch of 10) together with
					// OrderSpeed and the acceleration fields.
					CCommon.GetVelocityPlotData(0, this.Pitch * 10, this.OrderSpeed, this.AccelerationUnit, this.Acceleration, this.Deceleration, this.AccTime, this.DecTime, ref _CommandData);
				}
				return _CommandData;
			}
			set {
				if (value == null) {
					// Assigning null clears the template, so the getter falls back to computing a
					// command from the current settings.
					this._DefaultCommandData = value;
					return;
				}

				// A copy is stored with its start time reset by UpdateStartTime(0, true), so later
				// changes to the caller's object do not reach the template.
				CCommandData _CommandData = new CCommandData();
				_CommandData.CopyDriveDataInfo(value);
				_CommandData.UpdateStartTime(0, true);

				this._DefaultCommandData = _CommandData;
			}
		}
		/// <summary>指令テーブルの最小・最大位置情報</summary>
		public Dictionary<Int32, MinMaxInfo> MinMaxPositionInfoList { get; private set; }
		/// <summary>指令テーブルの最大指令速度情報</summary>
		public Dictionary<Int32, decimal> MaxCommandSpeedInfoList { get; private set; }
		#endregion

		/// <summary>ユニットの高さ(mm)の最小値</summary>
		public static readonly decimal UnitRowHeight_Min = 85;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CServoUnitDef()
		{
			// 基本情報
			this.UnitType = UnitTypes.ServoUnit;
			// The initial height equals UnitRowHeight_Min.
			this.UnitRowHeight = 85;
			// 各項目
			this.StationNo = -1;
			this.MotorType = MotorTypes.Rotary;
			this.CommandUnit = CommandUnits.mm;
			this.Pitch = (decimal)10.000;
			this.PStroke = (decimal)1000.000;
			// The defaults give a symmetric stroke of -1000 to +1000.
			this.NStroke = (decimal)-1000.000;
			this.ReducationNum = 1;
			this.ReducationDen = 1;
			this.IsUseServoIO = false;
			this.OTSetting = OTSettings.Default;
			this.OrderSpeed = (decimal)100.000;
			this.AVGFilterTime = (decimal)0.0;
			this.AccelerationUnit = AccelerationUnits.sec;
			this.AccTime = (decimal)0.1;
			this.DecTime = (decimal)0.1;
			this.Acceleration = 1000;
			this.Deceleration = 1000;
			this.PSetWidth = (decimal)5.0;
			this.StartPosition = 0;
			this.StartSpeed = 0;
			this.IsShowPosition = true;
			// 指令テーブル関連情報
			this.DefaultCommandData = null;
			// Both caches start empty and are filled only by the Update methods for each page.
			this.MinMaxPositionInfoList = new Dictionary<int, MinMaxInfo>();
			this.MaxCommandSpeedInfoList = new Dictionary<int, decimal>();
            this.ManualOperationParam = new ManualOpePrm();
		}

		/// <summary>
		/// デフォルト値の設定
		/// </summary>
		public void SetDefaultData()
		{
			try {
				CData _Data = CData.GetInstance();

				// With no project loaded the method returns and the constructor defaults remain.
				if (_Data.ProjectData == null) {
					return;
				}

				DataTable dataTable = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoUnitDefault, null);
				// A null or empty result is an error, and only the first row is read.
				if (dataTable == null || dataTable.Rows.Count <= 0) {
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}
				DataRow dataRow = dataTable.Rows[0];

				// Column values are cast directly to the enum and numeric types, and a DBNull or
				// mismatched value throws. StationNo and IsShowPosition are not loaded here and
				// keep their current values.
				this.MotorType		= (MotorTypes)dataRow["Motortype"];
				this.CommandUnit	= (CommandUnits)dataRow["Commandunit"];
				this.Pitch			= (decimal)dataRow["Pitch"];
				this.PStroke		= (decimal)dataRow["Pstroke"];
				this.NStroke		= (decimal)dataRow["Nstroke"];
				this.ReducationNum	= (Int32)dataRow["Reducationnum"];
				this.ReducationDen	= (Int32)dataRow["Reducationden"];
				this.IsUseServoIO	= (Boolean)dataRow["Usingservoio"];
				this.OTSetting      = (OTSettings)dataRow["OTsetting"];
				this.OrderSpeed		= (decimal)dataRow["Basecommandspeed"];
				this.AVGFilterTime	= (decimal)dataRow["Avgfiltertime"];
				this.AccelerationUnit= (AccelerationUnits)dataRow["Accelerationunit"];
				this.AccTime		= (decimal)dataRow["Acctime"];
				this.DecTime		= (decimal)dataRow["Dectime"];
				this.Acceleration	= (decimal)dataRow["Acceleration"];
				this.Deceleration	= (decimal)dataRow["Deceleration"];
				this.PSetWidth		= (decimal)dataRow["Psetwidth"];
				this.StartPosition	= (decimal)dataRow["Startposition"];
				this.StartSpeed		= (decimal)dataRow["Startspeed"];

				this.UnitRowHeight  = (decimal)dataRow["Height"];

				// The previous manual operation parameters are discarded, and the new instance
				// loads its own defaults.
				this.ManualOperationParam = new ManualOpePrm();
				this.ManualOperationParam.SetDefaultData();
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#region オーバーライドメソッド
		protected override CUnitDefBase CreateNewObject()
		{
			return new CServoUnitDef();
		}

		/// <summary>
		/// ユニット情報のコピー
		/// </summary>
		/// <param name="in_UnitDef">コピー元</param>
		public override void CopyUnitDefInfo(CUnitDefBase in_UnitDef)
		{
			try {
				// 型変換に失敗した場合はパラメータエラー
				CServoUnitDef destUnitDef;
				// The source must be a servo unit definition, or a parameter error is raised
				// before any field is copied.
				if((destUnitDef = in_UnitDef as CServoUnitDef) == null) {
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// Base information is copied first, then the servo fields.
				base.CopyUnitDefInfo(destUnitDef);

				this.StationNo				= destUnitDef.StationNo;
				this.MotorType				= destUnitDef.MotorType;
				this.CommandUnit			= destUnitDef.CommandUnit;
				this.Pitch					= destUnitDef.Pitch;
				this.PStroke				= destUnitDef.PStroke;
				this.NStroke				= destUnitDef.NStroke;
				this.ReducationNum			= destUnitDef.ReducationNum;
				this.ReducationDen			= destUnitDef.ReducationDen;
				this.IsUseServoIO			= destUnitDef.IsUseServoIO;
				this.OTSetting              = destUnitDef.OTSetting;
				this.OrderSpeed				= destUnitDef.OrderSpeed;
				this.AVGFilterTime			= destUnitDef.AVGFilterTime;
				this.AccelerationUnit		= destUnitDef.AccelerationUnit;
				this.AccTime				= destUnitDef.AccTime;
				this.DecTime				= destUnitDef.DecTime;
				this.Acceleration			= destUnitDef.Acceleration;
				this.Deceleration			= destUnitDef.Deceleration;
				this.PSetWidth				= destUnitDef.PSetWidth;
                // The old StartPosition has to be compared before it is overwritten a few lines
                // below, or the change could not be detected.
                bool bStartPositionChange = false;
                if (this.StartPosition != destUnitDef.StartPosition)
                {
                    bStartPositionChange = true;
                }
				this.StartPosition			= destUnitDef.StartPosition;
				this.StartSpeed				= destUnitDef.StartSpeed;
                this.IsShowPosition = destUnitDef.IsShowPosition;
                this.ManualOperationParam = destUnitDef.ManualOperationParam;

                // Called with its default arguments: every chart page is re-chained from index 0,
                // which also rebuilds each page's min/max entry.
                if (bStartPositionChange)
                {
                    // サーボ軸の位置の表示の原点が変わるので更新する
                    UpdateCommandStartPositions();
                }
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 複製の作成
		/// </summary>
		/// <param name="in_bUnitDefInfoOnly">ユニット情報のみか</param>
		/// <returns>複製</returns>
		public override CUnitDefBase Clone(Boolean in_bUnitDefInfoOnly = false)
		{
			CServoUnitDef _Clone = null;

			try {
				// If the base clone is not a servo definition, an error is raised.
				_Clone = base.Clone(in_bUnitDefInfoOnly) as CServoUnitDef;
				if (_Clone == null) {
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// The clone's caches are rebuilt from its own chart pages, with argument 0 meaning
				// every page.
				_Clone.UpdateCommandTempInfo(0);
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}

			return _Clone;
		}
		#endregion
		
		#region 指令テーブル一時情報管理
 		/// <summary>
		/// 指令テーブル情報の一時情報を更新する
		/// </summary>
		/// <param name="in_nChartPageNo">（operator省略時）チャートページ番号（0：全データ更新、指定時は対象チャートページのみ更新）</param>
		public void UpdateCommandTempInfo(Int32 in_nChartPageNo = 0)
		{
			try {
				// A positive page number updates only that page, and an unknown page number raises
				// a parameter error. Zero or a negative number clears the speed cache and updates
				// every page; the min/max entries are overwritten page by page through the
				// start-position update.
				if (in_nChartPageNo > 0) {
					// 指定ページのみ更新
					CChartPageData _ChartPageData = GetChartPageData(in_nChartPageNo);
					if (_ChartPageData == null) {
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					}
					UpdateCommandTempInfo(_ChartPageData);
				} else {
					// 全データクリア
					MaxCommandSpeedInfoList.Clear();
					// 全ページ更新
					foreach (CChartPageData _ChartPageData in ChartPageList) {
						UpdateCommandTempInfo(_ChartPageData);
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 指令テーブルデータ情報の一時情報を更新する
		/// </summary>
		/// <param name="in_ChartPageData">対象ページ</param>
		public void UpdateCommandTempInfo(CChartPageData in_ChartPageData)
		{
			// Start positions are updated first; that step also refreshes the page's min/max
			// entry, and the speed update follows.
			try {
				// 指令開始位置情報の更新
				UpdateCommandStartPositions(in_ChartPageData);

				// 最大指令速度情報の更新
				UpdateMaxCommandSpeedInfo(in_ChartPageData);
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		/// <summary>
		/// 指令テーブルの駆動データデータ更新イベント（独自にDictionary保持しているデータの更新も合わせて行う）
		/// </summary>
		/// <param name="in_sender">更新されたチャートページ</param>
		/// <param name="in_DriveData">駆動データ一覧</param>
		override protected void OnChartPageData_UpdateDriveList(Object in_sender, List<CDriveDataBase> in_DriveData)
		{
			// The base handler runs first, then this page's caches are rebuilt. If the sender is
			// not a chart page, the cast yields null, and the start-position update raises a
			// parameter error.
			try {
				// 基底クラスのイベント発行
				base.OnChartPageData_UpdateDriveList(in_sender, in_DriveData);

                // 指令テーブル一時情報の更新
                UpdateCommandTempInfo(in_sender as CChartPageData);
            }
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#endregion

		#region 指令開始位置情報管理
		/// <summary>
		/// 指令テーブルの指令開始位置情報を更新する
		/// </summary>
		/// <param name="in_nChartPageNo">（operator省略時）チャートページ番号（0：全データ更新、指定時は対象チャートページのみ更新）</param>
		/// <param name="in_nStartIndex">更新開始インデックス</param>
		public void UpdateCommandStartPositions(Int32 in_nChartPageNo = 0, Int32 in_nStartIndex = 0)
		{
			try {
				// A positive page number updates only that page. Otherwise in_nStartIndex applies
				// to every page in ChartPageList.
				if (in_nChartPageNo > 0) {
					// 指定チャートページのみ更新
					CChartPageData _ChartPageData = GetChartPageData(in_nChartPageNo);
					if (_ChartPageData == null) {
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					}
					UpdateCommandStartPositions(_ChartPageData, in_nStartIndex);
				} else {
					// 全データ更新
					foreach (CChartPageData _ChartPageData in ChartPageList) {
						UpdateCommandStartPositions(_ChartPageData, in_nStartIndex);
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 指令テーブル情報中の指定チャートページの指令開始位置情報を更新する(通常は1ページのみだが将来的に2ページ含んだ場合を想定)
		/// </summary>
		/// <param name="in_ChartPageData">更新対象チャートページ</param>
		/// <param name="in_nStartIndex">更新開始インデックス</param>
		public void UpdateCommandStartPositions(CChartPageData in_ChartPageData, Int32 in_nStartIndex = 0)
		{
			CCommandData _CommandData = null;

			try {
				if (in_ChartPageData == null
					|| in_nStartIndex < 0)
				{
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				decimal dcNextStartPosition;
				// Index 0 starts the chain at StartPosition. A later index continues from the end
				// of the command just before it, so entries before the index keep their start
				// positions.
				if (in_nStartIndex == 0) {
					// 指定なしの場合はページ開始位置を指定
					dcNextStartPosition = this.StartPosition;
				} else {
					// 指定ありの場合は、変更により無効となった直前データの終了位置を指定
					_CommandData = in_ChartPageData.DriveList[in_nStartIndex - 1] as CCommandData;
					if (_CommandData == null) {
						// 型変換できない場合は致命的エラー
						CMAException.ThrowMAException(MAWErrorCode.NG);
					}
					dcNextStartPosition = _CommandData.EndPosition;
				}
				
				// Example: StartPosition 0 with commands ending at 50, 120 and -30 gives start
				// positions 0, 50 and 120. Every entry from in_nStartIndex on must be a command,
				// or an NG error is raised.
				for(Int32 nIdx = in_nStartIndex; nIdx < in_ChartPageData.DriveList.Count; nIdx++){
					_CommandData = in_ChartPageData.DriveList[nIdx] as CCommandData;
					if (_CommandData == null) {
						// 型変換できない場合は致命的エラー
						CMAException.ThrowMAException(MAWErrorCode.NG);
					}

					_CommandData.StartPosition = dcNextStartPosition;
					// EndPosition is read only after this command's StartPosition has been
					// assigned, and it becomes the next command's start.
					dcNextStartPosition = _CommandData.EndPosition;
				}

                // サーボ目盛の最大最小は指令位置から算出するので、指令位置更新後に表示最大最小を更新する必要がある
                UpdateMinMaxPositionInfo(in_ChartPageData.PageNo);
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 指令テーブル情報中の指令位置（最小／最大）の情報を更新する
		/// </summary>
		/// <param name="in_nChartPageNo">（operator省略時）チャートページ番号（0：全データ更新、指定時は対象チャートページのみ更新）</param>
		public void UpdateMinMaxPositionInfo(Int32 in_nChartPageNo = 0)
		{
			try {
				// A positive page number updates only that page. Otherwise the cache is cleared
				// and rebuilt for every page, so entries for pages no longer listed are removed.
				if (in_nChartPageNo > 0) {
					// 指定チャートページのみ更新
					CChartPageData _ChartPageData = GetChartPageData(in_nChartPageNo);
					if (_ChartPageData == null) {
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					}
					UpdateMinMaxPositionInfo(_ChartPageData);
				} else {
					// 全データクリア
					MinMaxPositionInfoList.Clear();
					// 全ページ更新
					foreach (CChartPageData _ChartPageData in ChartPageList) {
						UpdateMinMaxPositionInfo(_ChartPageData);
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 指令テーブル情報中の指定チャートページの指令位置（最小／最大）の情報を更新する(通常は1ページのみだが将来的に2ページ含んだ場合を想定)
		/// </summary>
		/// <param name="in_ChartPageData">更新対象チャートページ</param>
		public void UpdateMinMaxPositionInfo(CChartPageData in_ChartPageData)
		{
			try {
				if (in_ChartPageData == null) {
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// 指定ブロックの指令終了位置を取得（最小／最大）
				MinMaxInfo _PositionInfo ;
				// Min and Max both start at StartPosition, so the range always includes the axis
				// start, and a page with no commands stores Min = Max = StartPosition.
				_PositionInfo.Min = this.StartPosition;
				_PositionInfo.Max = this.StartPosition;
				CCommandData _CommandData;
				foreach(CDriveDataBase _DriveData in in_ChartPageData.DriveList){
					_CommandData = null;
					if((_CommandData = _DriveData as CCommandData) != null){
						// Example: StartPosition 0 with commands ending at 50, -20 and 80 gives
						// Min -20 and Max 80. Entries that are not commands are skipped here,
						// unlike in the start-position chaining.
						if (_PositionInfo.Min > _CommandData.EndPosition) {
							_PositionInfo.Min = _CommandData.EndPosition;
						} else if (_PositionInfo.Max < _CommandData.EndPosition) {
							_PositionInfo.Max = _CommandData.EndPosition;
						}
					}
				}

				// 取得した情報を設定
				MinMaxPositionInfoList[in_ChartPageData.PageNo] = _PositionInfo;
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#endregion
		#region 指令速度情報管理
		/// <summary>
		/// プロファイル設定の最大指令速度情報を更新する
		/// </summary>
		/// <param name="in_nChartPageNo">（operator省略時）チャートページ番号（0：全データ更新、指定時は対象チャートページのみ更新）</param>
		public void UpdateMaxCommandSpeedInfo(Int32 in_nChartPageNo = 0)
		{
			try {
				if (in_nChartPageNo > 0) {
					// 指定ページのみ更新
					CChartPageData _ChartPageData = GetChartPageData(in_nChartPageNo);
					if (_ChartPageData == null) {
						CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
					}
					UpdateMaxCommandSpeedInfo(_ChartPageData);
				} else {
					// 全データクリア
					MaxCommandSpeedInfoList.Clear();
					// 全ページ更新
					foreach (CChartPageData _ChartPageData in ChartPageList) {
						UpdateMaxCommandSpeedInfo(_ChartPageData);
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 指令テーブル情報中の指定チャートページのプロファイル設定の最大指令速度情報を更新する
		/// </summary>
		/// <param name="in_ChartPageData">更新対象チャートページ</param>
		public void UpdateMaxCommandSpeedInfo(CChartPageData in_ChartPageData)
		{
			// The maximum starts at 0, so a page without commands, or with no positive
			// CorrectionSpeed, stores 0. Speeds 30, 120 and 80 store 120.
			decimal dcMaxCommandSpeed = 0;

			try {
				if (in_ChartPageData == null) {
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// 指定ブロックの最大指令速度を取得
				CCommandData _CommandData;
				foreach(CDriveDataBase _DriveData in in_ChartPageData.DriveList){
					_CommandData = null;
					if ((_CommandData = _DriveData as CCommandData) != null
						&& dcMaxCommandSpeed < _CommandData.CorrectionSpeed)
					{
						dcMaxCommandSpeed = _CommandData.CorrectionSpeed;
					}
				}

				// 取得した情報を設定
				MaxCommandSpeedInfoList[in_ChartPageData.PageNo] = dcMaxCommandSpeed;
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#endregion
		#region ドラッグ&ドロップ用（他のデータに必要であれば移行）
		/// <summary>
		/// デフォルトの駆動データを作成する（D&D用データ作成）
		/// </summary>
		/// <returns>デフォルト駆動データ</returns>
		override public CDriveDataBase GetDefaultDriveData()
		{
			CDriveDataBase _Ret = null;

			try {
				// The DefaultCommandData getter returns a fresh copy, so each drop gets its own
				// command object.
				_Ret = this.DefaultCommandData;
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}

			return _Ret;
		}
		#endregion
	}
}
