/*
 * Reuses the time input dialog to move a drive's start time. SetDriveData stores a clone of the
 * drive and shows its start time, SetDefaultStartTime may replace the shown value, and
 * GetDriveData builds the moved result. The base dialog's CheckValue hook is set to
 * CheckStartTime. That method builds the moved drive and asks the chart definition whether it
 * fits, warning when the drive would end past the chart's time limit or collide. MakeDriveData
 * performs the move for both the check and the result, shifting every linked command by the same
 * offset as the drive. SetDriveData must run before any check or GetDriveData, because
 * MakeDriveData raises an error while no drive is stored.
 */
using System;
using System.Windows;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// 開始時刻設定ダイアログ
    /// ドライブ(サーボ指令・I/O信号)の開始時刻を分/秒で入力します。
    /// 入力欄と値の形式チェックは時間入力ダイアログ(TimeInputDlg)のものを使用します。
    /// </summary>
    public class StartTimeSetDlg : TimeInputDlg
    {
        #region メンバ変数
        /// <summary>
        /// 編集対象のドライブデータ(複製)
        /// </summary>
        private CDriveDataBase _DriveData = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// 編集対象のチャートページ情報
        /// </summary>
        public ChartPageInfo ChartPageInfo { get; private set; }
        #endregion

        #region publicメソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StartTimeSetDlg()
        {
            this.Title = YeResource.GetString("COMMANDEDITDLG_STARTTIME");
            // CheckStartTime uses ChartPageInfo and the drive stored by SetDriveData, so
            // SetDriveData has to be called before the dialog validates any input.
            this.CheckValue = this.CheckStartTime;
        }

        /// <summary>
        /// 編集対象のドライブデータを設定します。
        /// 表示する開始時刻はドライブの開始時刻になります。
        /// </summary>
        /// <param name="in_ChartPageInfo">対象のチャートページ情報</param>
        /// <param name="in_DriveData">対象のドライブデータ</param>
        public void SetDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData)
        {
            try
            {
                if (in_DriveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                this.ChartPageInfo = in_ChartPageInfo;
                // The dialog keeps the Clone result rather than the caller's object, and
                // MakeDriveData clones again from it on each call. As a result, repeated checks
                // all start from the same original start time.
                this._DriveData = in_DriveData.Clone();

                this.Value = this._DriveData.StartTime;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 表示する開始時刻の初期値を設定します。
        /// </summary>
        /// <param name="in_dcDefaultStartTime">開始時刻の初期値(nullの場合はドライブの開始時刻のまま)</param>
        public void SetDefaultStartTime(decimal? in_dcDefaultStartTime)
        {
            try
            {
                if (in_dcDefaultStartTime == null)
                {
                    return;
                }

                this.Value = (decimal)in_dcDefaultStartTime;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 開始時刻を変更したドライブデータを取得します。
        /// </summary>
        /// <returns>開始時刻を変更したドライブデータの複製。リンク先の開始時刻も同じだけ移動しています。</returns>
        public CDriveDataBase GetDriveData()
        {
            CDriveDataBase newDrive = null;
            try
            {
                // The result is built from the dialog's Value at the moment of the call, so it
                // should be read after the dialog closes with OK.
                newDrive = this.MakeDriveData(this.Value);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return newDrive;
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// 指定した開始時刻に移動したドライブデータを作成します。
        /// </summary>
        /// <param name="in_dcStartTime">開始時刻</param>
        /// <returns>ドライブデータの複製</returns>
        private CDriveDataBase MakeDriveData(decimal in_dcStartTime)
        {
            CDriveDataBase newDrive = null;
            try
            {
                if (this._DriveData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                //●Driveの開始時刻と終了時刻を変更し、
                //  リンク先の開始時刻も同じだけ移動する
                newDrive = this._DriveData.Clone();
                newDrive.UpdateStartTime(in_dcStartTime, true);
                // The offset is measured from the start time the drive actually received, not from
                // the input, so if UpdateStartTime adjusts the value the links follow what was
                // applied. For example, with an original start of 1.00 and an applied start of
                // 1.50 the offset is 0.50, and a link at 2.00 moves to 2.50.
                decimal dcOffset = newDrive.StartTime - this._DriveData.StartTime;

                foreach (CLinkCommandData LinkData in newDrive.LinkDstDataList)
                {
                    LinkData.StartTime = LinkData.StartTime + dcOffset;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return newDrive;
        }

        /// <summary>
        /// 入力された開始時刻にドライブを移動できるかをチェックします。
        /// 移動できない場合はメッセージを表示します。
        /// </summary>
        /// <param name="in_dcStartTime">入力された開始時刻</param>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckStartTime(decimal in_dcStartTime)
        {
            bool bRet = false;
            try
            {
                // チャート定義情報がない場合は例外
                CProjectData prjData = CData.GetInstance().ProjectData;
                if (prjData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                Boolean bMaxFlag;
                CDriveDataBase newDrive = this.MakeDriveData(in_dcStartTime);

                // The end-time limit is tested first; a drive ending past Chart_Time_Max is
                // reported as a time-over without asking the chart definition.
                if (newDrive.EndTime > CCommonDef.Chart_Time_Max)
                {
                    bMaxFlag = true;
                }
                else if (prjData.ChartDef.IsCanUpdateDriveData(this.ChartPageInfo, this._DriveData.StartTime,
                                                               newDrive, out bMaxFlag))
                {
                    // Accepted: bRet is still false here, and no message is shown.
                    return bRet;
                }

                // When IsCanUpdateDriveData refuses, its bMaxFlag output chooses between the
                // time-over message, which shows the limit with two decimals, and the collision
                // message.
                if (bMaxFlag)
                {
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_TIMERSETDLG_MAXTIMEOVER"),
                                                  CCommon.DecimalToString(CCommonDef.Chart_Time_Max, 2)),
                                    App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_TIMERSETDLG_COLLISIONDRIVE"),
                                    App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                bRet = true;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return bRet;
        }
        #endregion
    }
}
