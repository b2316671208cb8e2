/*
 * Undoable command that inserts or removes a whole unit definition, with its chart pages, in the
 * project's chart definition. Execute performs EditType and UnExecute performs its inverse. Adding
 * uses UnitRowNo and UnitDef, while deleting looks the unit up by UnitType and UnitNo. All four
 * fields must therefore describe the same unit for Undo and Redo to round-trip.
 */
using System;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command {
    /// <summary>
    /// ユニットを追加・削除するコマンドクラス
    /// </summary>
    internal class CUnitAddDelete : CCommand {

        /// <summary>
        /// 追加・削除するユニットの種類
        /// </summary>
        public UnitTypes UnitType;

        /// <summary>
        /// 追加・削除するユニットの行位置(ユニット定義一覧のインデックス)
        /// </summary>
        public int UnitRowNo;

        /// <summary>
        /// 追加・削除するユニットの番号
        /// </summary>
        public int UnitNo;

        /// <summary>
        /// 追加・削除するユニット定義(チャートページ含む)
        /// </summary>
        public CUnitDefBase UnitDef;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_EditType">編集タイプ</param>
        public CUnitAddDelete(EditTypes in_EditType)
            : this(ViewTypes.Chart, EditDataTypes.Unit, in_EditType) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ViewType">画面</param>
        /// <param name="in_DataType">データ</param>
        /// <param name="in_EditType">編集タイプ</param>
        private CUnitAddDelete(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType) {

            // Only Add and Delete are accepted; other edit types fail at construction.
            switch (in_EditType) {
                case EditTypes.Add:
                    break;
                case EditTypes.Delete:
                    break;
                default:
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    break;
            }

            this.UnitType = UnitTypes.Unknown;
            this.UnitRowNo = -1;
            this.UnitNo = -1;
            this.UnitDef = null;
        }

        /// <summary>
        /// コマンドの実行
        /// </summary>
        public override void Execute() {
            try {
                // Only the row position and definition are checked here; a wrong UnitType or
                // UnitNo shows up when DeleteUnit cannot find the unit.
                if (this.UnitRowNo < 0 || this.UnitDef == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.Execute();
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.AddUnit();
                        break;
                    case EditTypes.Delete:
                        this.DeleteUnit();
                        break;
                }
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
        /// <summary>
        /// コマンド実行取り消し
        /// </summary>
        public override void UnExecute() {
            try {
                if (this.UnitRowNo < 0 || this.UnitDef == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.UnExecute();
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.DeleteUnit();
                        break;
                    case EditTypes.Delete:
                        this.AddUnit();
                        break;
                }
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// ユニットを追加(指定行位置に挿入)
        /// </summary>
        private void AddUnit() {
            try {
                // Inserts the held UnitDef object itself, not a clone, at row UnitRowNo of the
                // unit list.
                CData.GetInstance().ProjectData.ChartDef.AddUnitDef(this.UnitRowNo, this.UnitDef);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// ユニットを削除
        /// </summary>
        private void DeleteUnit() {
            try {
                // The unit to remove is looked up by type and number rather than taken from
                // UnitDef, so it is whatever the chart definition currently holds under them.
                CUnitDefBase oUnitDef = CData.GetInstance().ProjectData.ChartDef.GetUnitDef(this.UnitType, this.UnitNo);
                // No unit with that type and number is a parameter error.
                if (oUnitDef == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                CData.GetInstance().ProjectData.ChartDef.RemoveUnitDef(oUnitDef);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
    }
}
