/*
 * Undoable chart command that applies a link modification and then moves the chart's link
 * selection. Execute and UnExecute both require every field to be set first. Each then runs the
 * base command step and delegates the actual change to the attached CDriveModify. Last, it records
 * a selection that points from SrcLinkData to the after-state or before-state destination in the
 * project's ChartDef.
 */
using System;
using MAWorks.Function.Common;


namespace MAWorks.Data.Command
{
    internal class CLinkModify : CCommand
    {
        public int ChartPageNo;

        public CLinkCommandData SrcLinkData;

        public CLinkCommandData BefDstLinkData;

        public CLinkCommandData AftDstLinkData;

        public CDriveModify DriveModifyCommand;

        /// <summary>
        /// Fixes the command's view, data and edit kinds to Chart, Link and Modify; callers then
        /// fill the public fields before calling Execute.
        /// </summary>
        public CLinkModify()
            : this(ViewTypes.Chart, EditDataTypes.Link, EditTypes.Modify)
        {
        }

        private CLinkModify(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
            : base(in_ViewType, in_DataType, in_EditType)
        {
            // -1 and null are the unset markers that Execute and UnExecute reject with PARAM_ERR,
            // so every field must be assigned before either is called.
            this.ChartPageNo = -1;
            this.SrcLinkData = null;
            this.BefDstLinkData = null;
            this.AftDstLinkData = null;
            this.DriveModifyCommand = null;
        }

        public override void Execute()
        {
            try
            {
                if ((this.ChartPageNo == -1) ||
                    (this.SrcLinkData == null) ||
                    (this.BefDstLinkData == null) ||
                    (this.AftDstLinkData == null) ||
                    (this.DriveModifyCommand == null))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                base.Execute();

                DriveModifyCommand.Execute();

                // After redo, the selection follows the modified link, so AftDstLinkData is the
                // destination shown.
                SelectLink(this.AftDstLinkData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        public override void UnExecute()
        {
            try
            {
                if ((this.ChartPageNo == -1) ||
                    (this.SrcLinkData == null) ||
                    (this.BefDstLinkData == null) ||
                    (this.AftDstLinkData == null) ||
                    (this.DriveModifyCommand == null))
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                base.UnExecute();

                DriveModifyCommand.UnExecute();

                // Undo selects the link as it was before, so BefDstLinkData is the destination
                // here.
                SelectLink(this.BefDstLinkData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Builds a SelectLinkInfo for ChartPageNo and hands clones, not this command's own
        /// objects, to ChartDef.SetSelectLinkInfo; fails with NG when no project is loaded.
        /// </summary>
        private void SelectLink(CLinkCommandData in_LinkData)
        {
            try
            {
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                CChartDef ChartDef = CData.GetInstance().ProjectData.ChartDef;

                SelectLinkInfo l_SelectLinkInfo = new SelectLinkInfo();
                l_SelectLinkInfo.ChartPageNo = this.ChartPageNo;
                l_SelectLinkInfo.SrcCommandData = this.SrcLinkData.Clone();
                l_SelectLinkInfo.DstCommandData = in_LinkData.Clone();

                ChartDef.SetSelectLinkInfo(l_SelectLinkInfo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
    }
}
