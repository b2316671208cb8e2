/*
 * Undoable command that replaces a signal's binding in the project's chart definition. Execute
 * applies AftBindInfo and UnExecute restores BefBindInfo, both through UpdateBindInfo. Both values
 * must be set before either call.
 */
using System;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command {
    /// <summary>
    /// 信号の割付(バインド)情報を変更するコマンドクラス
    /// </summary>
    internal class CBindModify : CCommand {

        /// <summary>
        /// 入力信号か(true:入力信号、false:出力信号)
        /// </summary>
        public bool IsInputSignal;

        /// <summary>
        /// 変更前のバインド情報
        /// </summary>
        public CBindInfo BefBindInfo;

        /// <summary>
        /// 変更後のバインド情報
        /// </summary>
        public CBindInfo AftBindInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CBindModify()
            : this(ViewTypes.Bind, EditDataTypes.Bind, EditTypes.Modify) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ViewType">画面</param>
        /// <param name="in_DataType">データ</param>
        /// <param name="in_EditType">編集タイプ</param>
        private CBindModify(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType) {
            // Defaults to the output side; callers set IsInputSignal for an input signal.
            this.IsInputSignal = false;
            this.BefBindInfo = null;
            this.AftBindInfo = null;
        }

        /// <summary>
        /// コマンドの実行
        /// </summary>
        public override void Execute() {
            try {
                // A missing binding on either side is a parameter error, raised before anything
                // changes.
                if (this.BefBindInfo == null || this.AftBindInfo == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.Execute();
                this.UpdateBindInfo(this.AftBindInfo);
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
        /// <summary>
        /// コマンド実行取り消し
        /// </summary>
        public override void UnExecute() {
            try {
                if (this.BefBindInfo == null || this.AftBindInfo == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.UnExecute();
                this.UpdateBindInfo(this.BefBindInfo);
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// バインド情報を更新(同じ信号の割付を置き換える)
        /// </summary>
        /// <param name="in_BindInfo">設定するバインド情報</param>
        private void UpdateBindInfo(CBindInfo in_BindInfo) {
            try {
                // The chart definition receives a clone of the given binding, and IsInputSignal
                // chooses the input or output side.
                CData.GetInstance().ProjectData.ChartDef.UpdateBindInfo(this.IsInputSignal, in_BindInfo.Clone());
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
    }
}
