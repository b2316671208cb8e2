/*
 * Undoable command that adds or removes one drive (move command or signal) on a given unit's chart
 * page. Add and Delete are inverses: Execute runs the one matching EditType and UnExecute runs the
 * other. So undoing an add deletes, and undoing a delete re-adds. Callers fill UnitType, UnitNo,
 * ChartPageNo and DriveData after construction; -1 and null mark them as unset.
 */
using System;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command {
    /// <summary>
    /// ドライブ(指令・信号)を追加・削除するコマンドクラス
    /// </summary>
    internal class CDriveAddDelete : CCommand {

        /// <summary>
        /// ドライブを追加・削除するユニットの種類
        /// </summary>
        public UnitTypes UnitType;

        /// <summary>
        /// ドライブを追加・削除するユニットの番号
        /// </summary>
        public int UnitNo;

        /// <summary>
        /// ドライブを追加・削除するシーケンスチャート頁
        /// </summary>
        public int ChartPageNo;

        /// <summary>
        /// 追加・削除するドライブ
        /// </summary>
        public CDriveDataBase DriveData;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_EditType">編集タイプ</param>
        public CDriveAddDelete(EditTypes in_EditType)
            : this(ViewTypes.Chart, EditDataTypes.Drive, in_EditType) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ViewType">画面</param>
        /// <param name="in_DataType">データ</param>
        /// <param name="in_EditType">編集タイプ</param>
        private CDriveAddDelete(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType) {

            // Only Add and Delete are accepted; any other edit type is a parameter error at
            // construction.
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
            this.UnitNo = -1;
            this.ChartPageNo = -1;
            this.DriveData = null;
        }

        /// <summary>
        /// コマンドの実行
        /// </summary>
        public override void Execute() {
            try {
                // An unset page, unit number or drive is rejected before any change; UnitType is
                // not checked here.
                if (this.ChartPageNo == -1 || this.UnitNo == -1 || this.DriveData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.Execute();
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.AddDrive();
                        break;
                    case EditTypes.Delete:
                        this.DeleteDrive();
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
                if (this.ChartPageNo == -1 || this.UnitNo == -1 || this.DriveData == null) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                base.UnExecute();
                switch (this.EditType) {
                    case EditTypes.Add:
                        this.DeleteDrive();
                        break;
                    case EditTypes.Delete:
                        this.AddDrive();
                        break;
                }
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// ドライブを追加
        /// </summary>
        private void AddDrive() {
            try {
                ChartPageInfo infoPage;
                // ChartPageInfo is a value type declared without new, so all three fields must be
                // assigned before it is passed.
                infoPage.UnitType = this.UnitType;
                infoPage.UnitNo = this.UnitNo;
                infoPage.ChartPageNo = this.ChartPageNo;
                // A clone is inserted, so the chart holds a separate object from the DriveData
                // kept by this command, and each Redo inserts a fresh copy.
                CData.GetInstance().ProjectData.ChartDef.InsertDriveData(infoPage, this.DriveData.Clone(), true);

                //ドライブ情報
                SelectDriveInfo infoDrive;
                infoDrive.UnitType = this.UnitType;
                infoDrive.UnitNo = this.UnitNo;
                infoDrive.ChartPageNo = this.ChartPageNo;
                // The added drive is then selected, identified by unit, page and its start time.
                infoDrive.DriveStartTime = this.DriveData.StartTime;
                CData.GetInstance().ProjectData.ChartDef.SetSelectDriveInfo(infoDrive);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// ドライブを削除
        /// </summary>
        private void DeleteDrive() {
            try {
                ChartPageInfo infoPage;
                infoPage.UnitType = this.UnitType;
                infoPage.UnitNo = this.UnitNo;
                infoPage.ChartPageNo = this.ChartPageNo;
                // The drive is found by its start time on the page, not by object identity, so
                // this also removes the clone that AddDrive inserted.
                CData.GetInstance().ProjectData.ChartDef.RemoveDriveData(infoPage, this.DriveData.StartTime, true);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
    }
}
