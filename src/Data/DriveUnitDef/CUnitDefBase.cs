/*
 * Base for servo, input and output unit definitions: identity and row height, a list of chart
 * pages, and a unit-wide chart cycle equal to the largest cycle of its pages. A change in any
 * page's cycle calls UpdateChartCycle, which recomputes the maximum. The unit's own
 * ChartCycleChanged is raised only when that value differs. Whenever ChartPageList is replaced,
 * ReregistEventHandler must be called again, as Clone does, or the new pages will not report back.
 */
using System;
using System.Collections.Generic;

using MAWorks.Function.Common;

namespace MAWorks.Data {
	/// <summary>
	/// 各ユニット定義(サーボ、入力、出力)の基底クラス
	/// </summary>
	public abstract class CUnitDefBase {
		#region デリゲート
		/// <summary>
		/// タイムチャートサイクル変更通知イベントのデリゲート型
		/// </summary>
		/// <param name="in_sender">送信者(ユニット定義)</param>
		/// <param name="in_ChartCycleTime">タイムチャートサイクル</param>
		public delegate void ChartCycleChangedEventHandler(Object in_sender, Decimal in_ChartCycleTime);
		#endregion

		#region 定数
		/// <summary>新規ユニットのチャートページ番号</summary>
		private static readonly Int32 Default_ChartPageNo = 1;
		#endregion

		#region フィールド
		/// <summary>ユニット種類</summary>
		public UnitTypes UnitType { get; set; }
		/// <summary>ユニット番号</summary>
		public Int32 UnitNo { get; set; }
		/// <summary>ユニット名</summary>
		public String UnitName { get; set; }
		/// <summary>ユニットの高さ(mm)</summary>
		public Decimal UnitRowHeight { get; set; }
		/// <summary>(作業用)論理インデックス(転送データ作成時に使用)</summary>
		public Int32 wk_LogicalIndex { get; set; }
		/// <summary>チャートページ一覧</summary>
		public List<CChartPageData> ChartPageList { get; set; }
		/// <summary>タイムチャートサイクル(全チャートページの最大値)</summary>
		public Decimal ChartCycle { get; private set; }
		#endregion

		#region イベント
		/// <summary>
		/// タイムチャートサイクル変更通知イベント
		/// </summary>
		public event ChartCycleChangedEventHandler ChartCycleChanged;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ(空のチャートページを1頁持つ)
		/// </summary>
		protected CUnitDefBase()
		{
			// Unset markers: type Unknown, and number and logical index -1.
			this.UnitType = UnitTypes.Unknown;
			this.UnitNo = -1;
			this.UnitName = "";
			this.UnitRowHeight = 0;
			this.wk_LogicalIndex = -1;
			this.ChartCycle = 0;

			// Each new unit starts with one empty page numbered 1, hooked up below, so
			// GetChartPageData(1) finds it.
			CChartPageData _ChartPageData = new CChartPageData();
			_ChartPageData.PageNo = CUnitDefBase.Default_ChartPageNo;
			this.ChartPageList = new List<CChartPageData>();
			this.ChartPageList.Add(_ChartPageData);
			this.ReregistEventHandler();
		}
		#endregion

		#region 公開メソッド
		/// <summary>
		/// 指定チャートページの取得
		/// </summary>
		/// <param name="in_nChartPageNo">チャートページ番号</param>
		/// <returns>チャートページ(見つからない場合はnull)</returns>
		public CChartPageData GetChartPageData(Int32 in_nChartPageNo)
		{
			CChartPageData _Ret = null;

			try {
				// Linear search where the first page with a matching number wins; null when none
				// matches.
				foreach (CChartPageData _ChartPageData in this.ChartPageList) {
					if (_ChartPageData.PageNo == in_nChartPageNo) {
						_Ret = _ChartPageData;
						break;
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}

			return _Ret;
		}

		/// <summary>
		/// タイムチャートサイクルの更新(変更時はChartCycleChangedを発行)
		/// </summary>
		public void UpdateChartCycle()
		{
			try {
				// Starting from 0, a unit whose pages all have cycle 0 gets 0; for example, pages
				// with 2.5 and 4.0 give 4.0.
				Decimal dcNew = 0;
				foreach (CChartPageData _ChartPageData in this.ChartPageList) {
					if (_ChartPageData.ChartCycle > dcNew) {
						dcNew = _ChartPageData.ChartCycle;
					}
				}

				// No event is raised when the maximum is unchanged, for example when one page
				// drops from 3.0 to 2.0 while another stays at 4.0.
				if (dcNew != this.ChartCycle) {
					this.ChartCycle = dcNew;
					if (this.ChartCycleChanged != null) {
						this.ChartCycleChanged(this, this.ChartCycle);
					}
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 各チャートページのイベントハンドラの再登録
		/// </summary>
		public void ReregistEventHandler()
		{
			try {
				foreach (CChartPageData _ChartPageData in this.ChartPageList) {
					// Removing before adding means repeated calls, such as the one from Clone, do
					// not pile up duplicate handlers on a page.
					_ChartPageData.UpdateDriveList -= new CChartPageData.UpdateDriveListEventHandler(this.OnChartPageData_UpdateDriveList);
					_ChartPageData.UpdateDriveList += new CChartPageData.UpdateDriveListEventHandler(this.OnChartPageData_UpdateDriveList);
					_ChartPageData.ChartCycleChanged -= new CChartPageData.ChartCycleChangedEventHandler(this.ChartPageData_ChartCycleChanged);
					_ChartPageData.ChartCycleChanged += new CChartPageData.ChartCycleChangedEventHandler(this.ChartPageData_ChartCycleChanged);
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 複製の作成
		/// </summary>
		/// <param name="in_bUnitDefInfoOnly">ユニット情報のみか(true:チャートページは空の新規ページとする)</param>
		/// <returns>複製</returns>
		public virtual CUnitDefBase Clone(Boolean in_bUnitDefInfoOnly = false)
		{
			CUnitDefBase _Clone = null;

			try {
				// The base constructor has already given the new instance a fresh page 1, which is
				// what in_bUnitDefInfoOnly leaves in place.
				_Clone = this.CreateNewObject();
				_Clone.CopyUnitDefInfo(this);

				if (!in_bUnitDefInfoOnly) {
					// Pages are cloned one by one into a new list; handlers on this unit's
					// ChartCycleChanged event are not carried over.
					_Clone.ChartPageList = new List<CChartPageData>();
					foreach (CChartPageData _ChartPageData in this.ChartPageList) {
						_Clone.ChartPageList.Add(_ChartPageData.Clone());
					}
					// The cloned pages are not subscribed to the clone until this runs, and the
					// clone's ChartCycle starts at 0, so both steps follow the copy.
					_Clone.ReregistEventHandler();
					_Clone.UpdateChartCycle();
				}
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}

			return _Clone;
		}

		/// <summary>
		/// ユニット情報のコピー
		/// </summary>
		/// <param name="in_UnitDef">コピー元</param>
		public virtual void CopyUnitDefInfo(CUnitDefBase in_UnitDef)
		{
			try {
				// Only identity fields are copied here; pages and chart cycle are handled by
				// Clone.
				this.UnitType = in_UnitDef.UnitType;
				this.UnitNo = in_UnitDef.UnitNo;
				this.UnitName = in_UnitDef.UnitName;
				this.UnitRowHeight = in_UnitDef.UnitRowHeight;
				this.wk_LogicalIndex = in_UnitDef.wk_LogicalIndex;
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// デフォルトの駆動データを作成する（D&amp;D用データ作成）
		/// </summary>
		/// <returns>デフォルト駆動データ</returns>
		public abstract CDriveDataBase GetDefaultDriveData();
		#endregion

		#region 派生クラス用メソッド
		/// <summary>
		/// 同じ種類のユニット定義の新規インスタンスを作成する
		/// </summary>
		/// <returns>新規インスタンス</returns>
		protected abstract CUnitDefBase CreateNewObject();

		/// <summary>
		/// チャートページの駆動データ一覧更新イベント
		/// (派生クラスで独自に保持している情報の更新はオーバーライドして行う)
		/// </summary>
		/// <param name="in_sender">更新されたチャートページ</param>
		/// <param name="in_DriveData">駆動データ一覧</param>
		protected virtual void OnChartPageData_UpdateDriveList(Object in_sender, List<CDriveDataBase> in_DriveData)
		{
			// タイムチャートサイクルはチャートページのChartCycleChangedで更新するため、基底クラスでの処理はなし
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// チャートページのタイムチャートサイクル変更イベントハンドラ
		/// </summary>
		/// <param name="in_sender">チャートページ</param>
		/// <param name="in_ChartCycleTime">チャートページのタイムチャートサイクル</param>
		private void ChartPageData_ChartCycleChanged(Object in_sender, Decimal in_ChartCycleTime)
		{
			try {
				// The page's value is not used: the unit cycle is a maximum over all pages, so a
				// page whose cycle shrinks needs a full rescan.
				this.UpdateChartCycle();
			}
			catch (Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		#endregion
	}
}
