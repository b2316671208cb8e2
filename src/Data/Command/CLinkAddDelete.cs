/*
 * Undoable command that adds or removes one link between two points on a sequence chart page. The
 * public constructor fixes the view to Chart and the data kind to Link, and it accepts only Add or
 * Delete as the edit type. Callers then fill in ChartPageNo and both endpoints before Execute.
 * UnExecute applies the opposite operation, so an add is undone by removing the same link and a
 * delete is undone by recreating it. The chart is reached through the CData singleton's
 * ProjectData.ChartDef.
 */
using System;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command {
    /// <summary>
    /// リンクを追加・削除するコマンドクラス
    /// </summary>
    internal class CLinkAddDelete : CCommand {

        /// <summary>
        /// リンクを追加・削除するシーケンスチャート頁
        /// </summary>
        public int ChartPageNo;

        /// <summary>
        /// リンクの始点となった情報
        /// </summary>
        public CLinkCommandData SrcCommandData;

        /// <summary>
        /// リンクの終点となった情報
        /// </summary>
        public CLinkCommandData DstCommandData;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_EditType">編集タイプ</param>
        public CLinkAddDelete(EditTypes in_EditType)
            : this(ViewTypes.Chart, EditDataTypes.Link, in_EditType) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ViewType">画面</param>
        /// <param name="in_DataType">データ</param>
        /// <param name="in_EditType">編集タイプ</param>
        private CLinkAddDelete(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType) {

            // Any edit type other than Add or Delete is reported as PARAM_ERR; the two matching
            // cases just pass through.
            switch (in_EditType) {
                case EditTypes.Add:
                    break;
                case EditTypes.Delete:
                    break;
                default:
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    break;
            }

            SrcCommandData = null;
            DstCommandData = null;
        }

        /// <summary>
        /// コマンドの実行
        /// </summary>
        public override void Execute() {
            try {
                // Same guard as in UnExecute: a page number of -1 or a missing endpoint is
                // rejected as PARAM_ERR before base.Execute is reached.
                if (this.ChartPageNo == -1 || this.SrcCommandData == null || this.DstCommandData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.Execute();
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.AddLink();
                        break;
                    case EditTypes.Delete:
                        this.DeleteLink();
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
                if (this.ChartPageNo == -1 || this.SrcCommandData == null || this.DstCommandData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.UnExecute();
                // This switch is the reverse of the one in Execute, which is what makes the
                // command undoable.
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.DeleteLink();
                        break;
                    case EditTypes.Delete:
                        this.AddLink();
                        break;
                }
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// リンクを追加
        /// </summary>
        private void AddLink() {
            try {
                //プロジェクトデータがnull
                if (CData.GetInstance().ProjectData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Clones are passed so the chart data holds its own endpoint objects, separate
                // from the ones this command keeps for later undo and redo.
                CData.GetInstance().ProjectData.ChartDef.CreateLinkData(
                    this.ChartPageNo, this.SrcCommandData.Clone(),
                    this.DstCommandData.Clone(), true);

                //リンク情報
                SelectLinkInfo infoLink;
                // SelectLinkInfo is filled field by field as a value type and is then handed to
                // SetSelectLinkInfo, again with fresh clones of both endpoints.
                infoLink.ChartPageNo = this.ChartPageNo;
                infoLink.SrcCommandData = SrcCommandData.Clone();
                infoLink.DstCommandData = DstCommandData.Clone();
                CData.GetInstance().ProjectData.ChartDef.SetSelectLinkInfo(infoLink);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// リンクを削除
        /// </summary>
        private void DeleteLink() {
            try {
                // Passes the same page and endpoint clones that AddLink uses, so an add and its
                // undo describe the link with identical values.
                CData.GetInstance().ProjectData.ChartDef.RemoveLinkData(
                    this.ChartPageNo, this.SrcCommandData.Clone(),
                    this.DstCommandData.Clone(), true);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
    }
}
