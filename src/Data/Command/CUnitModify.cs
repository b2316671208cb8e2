/*
 * Undoable command that replaces a unit definition in the current project's chart with an after or
 * before snapshot. Callers must set both BefUnitDef and AftUnitDef before Execute or UnExecute
 * runs. Execute calls base.Execute and then applies AftUnitDef. UnExecute calls base.UnExecute and
 * then applies BefUnitDef.Clone(false). Both paths pass through UpdateUnitDef, which rejects a
 * missing ProjectData and hands the chart a Clone(false) of its argument.
 */
using System;
using System.Windows;
using MAWorks.Data;
using MAWorks.Function.Common;


namespace MAWorks.Data.Command {
    /// <summary>
    /// ユニット情報を編集するCommand
    /// </summary>
    internal class CUnitModify : CUnitCommandBase {
        public CUnitDefBase    BefUnitDef;      //!< 編集前のユニット情報
        public CUnitDefBase    AftUnitDef;      //!< 編集後のユニット情報

        /// <summary>
        /// The public constructor fixes the command to the Chart view, Unit data and Modify edit
        /// type.
        /// </summary>
        public CUnitModify() : this(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify) {
        }

        private CUnitModify(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType) {
                BefUnitDef = null;
                AftUnitDef = null;
        }

        /// <summary>
        /// 実行する
        /// </summary>
        public override void Execute() {
            try {
                // Both snapshots are checked here, not only AftUnitDef, which is the one applied.
                // The base class records the edit before the chart is updated.
                if ((BefUnitDef == null) || (AftUnitDef == null)) {
                    CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
                }
                // 編集情報を記憶
                base.Execute();
                // 編集後の情報で更新する
                UpdateUnitDef(AftUnitDef);
            }
            catch( Exception e ) {
                // Every exception raised in the block, including the parameter error above, is
                // passed to CMAException.ThrowException.
                CMAException.ThrowException( e );
            }
        }

        /// <summary>
        /// Undo
        /// </summary>
        public override void UnExecute() {
            try {
                // The same precondition as Execute applies. The before snapshot is cloned here,
                // and UpdateUnitDef clones it a second time.
                if ((BefUnitDef == null) || (AftUnitDef == null)) {
                    CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
                }
                // 編集情報記憶
                base.UnExecute();
                // 編集前の情報に戻す
                UpdateUnitDef(BefUnitDef.Clone(false));
            }
            catch( Exception e ) {
                CMAException.ThrowException( e );
            }
        }

        /// <summary>
        /// ユニット情報更新
        /// </summary>
        /// <param name="in_UnitDef"></param>
        private void UpdateUnitDef(CUnitDefBase in_UnitDef) {
            try {
                try	 {
                    // Without loaded project data there is no chart to update, so this reports NG
                    // instead of PARAM_ERR.
                    if( CData.GetInstance().ProjectData == null ) {
                        CMAException.ThrowMAException( MAWErrorCode.NG );
                    }
                    // チャートデータを更新
                    CData.GetInstance().ProjectData.ChartDef.UpdateUnitDefInfo(in_UnitDef.Clone(false));
                }
                catch( Exception e ) {
                    CMAException.ThrowException( e );
                }
            }
            catch( Exception e ) {
                CMAException.ThrowException( e );
            }
        }

    }

}
