/*
 * Holds the settings of an input unit: display names for the HIGH and LOW states and whether and
 * how it links to a direct IO unit. The constructor fills neutral defaults. SetDefaultData can
 * then overwrite most of them from the first row of the input-unit master query, but only when
 * project data exists. CopyUnitDefInfo copies the base data and these fields from another input
 * unit. For drag and drop, the unit supplies a new signal data object as its default drive data.
 */
using System;
using System.Data;
using System.Linq;
using MAWorks.Function;
using MAWorks.Function.Define;
using MAWorks.Function.Common;

namespace MAWorks.Data {
	/// <summary>
	/// 入力ユニットの各ユニット定義クラス
	/// </summary>
	public class CInputUnitDef : CUnitDefBase {
		/// <summary>ユニットの高さ(mm)の最小値</summary>
		public static readonly decimal UnitRowHeight_Min = 60;

		#region フィールド
		/// <summary>表示名称（HIGH状態）</summary>
		private String _HiStatusName;
		/// <summary>表示名称（LOW状態）</summary>
		private String _LoStatusName;
		/// <summary>ダイレクトIO連動の有無</summary>
		public Boolean IsUseDirectIOLink;
		/// <summary>ダイレクトIO連動ユニットの番号</summary>
		public Int32 DirectIOLinkUnitNo;
        /// <summary>ダイレクトIO連動判定条件</summary>
        public DirectIOLinkType DirectIOLinkType;
        /// <summary>表示名称（HIGH状態）</summary>
        public String HiStatusName {
			get {
				return this._HiStatusName;
			}
			set {
				// A null name is stored as an empty string, so the getter returns an empty string
				// rather than null.
				if(value == null) {
					// Null禁止
					value = "";
				}
				this._HiStatusName = value;
			}
		}
		/// <summary>表示名称（LOW状態）</summary>
		public String LoStatusName {
			get {
				return this._LoStatusName;
			}
			set {
				// The same null rule applies to the LOW-state name.
				if(value == null) {
					// Null禁止
					value = "";
				}
				this._LoStatusName = value;
			}
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CInputUnitDef()
		{
			// 基本情報
			this.UnitType = UnitTypes.InputUnit;
			this.UnitRowHeight = 60;
			// 各項目
			this.HiStatusName = "";
			this.LoStatusName = "";
			this.IsUseDirectIOLink = false;			// 未連動
			this.DirectIOLinkUnitNo = 0;			// 0（連動IO未設定）
            this.DirectIOLinkType = DirectIOLinkType.Unknown;
        }
		#endregion

		/// <summary>
		/// デフォルト値の設定
		/// </summary>
		public void SetDefaultData()
		{
			try {
				CData _Data = CData.GetInstance();
				// Without project data the constructor values stay as they are and the method
				// returns without error.
				if (_Data.ProjectData == null) {
					return;
				}
				DataTable dataTable = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.InputUnitDefault, null);
				if (dataTable == null || dataTable.Rows.Count <= 0) {
					// A missing or empty master result raises an NG error, which the catch passes
					// on through ThrowException.
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}
				// Only the first row is read, and each cast needs its column to hold exactly that
				// type.
				DataRow dataRow = dataTable.Rows[0];

				this.HiStatusName			= (String)dataRow["HiName"];
				this.LoStatusName			= (String)dataRow["LoName"];
				this.IsUseDirectIOLink		= (Boolean)dataRow["IsDirectIO"];
                this.DirectIOLinkType       = (DirectIOLinkType)dataRow["DirectIOType"];

				// The master height replaces the 60 set by the constructor.
				this.UnitRowHeight			= (decimal)dataRow["Height"];
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#region オーバーライドメソッド
		protected override CUnitDefBase CreateNewObject()
		{
			return new CInputUnitDef();
		}

		/// <summary>
		/// ユニット情報のコピー
		/// </summary>
		/// <param name="in_UnitDef">コピー元</param>
		public override void CopyUnitDefInfo(CUnitDefBase in_UnitDef)
		{
			try {
				// 型変換に失敗した場合はパラメータエラー
				CInputUnitDef destUnitDef;
				// A null source or another unit type is rejected with PARAM_ERR before any field
				// is changed.
				if((destUnitDef = in_UnitDef as CInputUnitDef) == null) {
					CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
				}

				// The shared base data is copied first, then the fields of the input unit.
				base.CopyUnitDefInfo(destUnitDef);
				this.HiStatusName		= destUnitDef.HiStatusName;
				this.LoStatusName		= destUnitDef.LoStatusName;
				this.IsUseDirectIOLink	= destUnitDef.IsUseDirectIOLink;
				this.DirectIOLinkUnitNo	= destUnitDef.DirectIOLinkUnitNo;
                this.DirectIOLinkType   = destUnitDef.DirectIOLinkType;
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
				// Dropping an input unit produces signal drive data.
				_Ret = new CSignalData();
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}

			return _Ret;
		}
		#endregion
	}
}
