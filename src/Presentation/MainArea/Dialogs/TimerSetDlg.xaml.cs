/*
 * A WPF dialog for moving one Drive on a chart page to a new time. The caller first calls
 * SetDriveData, which does four things: it clones the drive, stores the current time as the
 * reference Timer, looks up the unit, and marks the dialog as an insert when the chart has no
 * drive at that start time. The time text box is checked when it loses focus and again on OK.
 * GetDriveData shifts a fresh clone and its link destinations by the entered time minus Timer. The
 * chart definition must then accept the update or insert before DialogResult becomes true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// TimerSetDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class TimerSetDlg : Window
    {
        #region メンバ変数
        /// <summary>
        /// 選択された「時刻」の値です。
        /// </summary>
        private decimal Timer;
        /// <summary>
        /// DriveObjの使用方法
        /// true : DriveObjが新規であることを示し、単純に生成しただけのもの。
        /// false: DriveObjが挿入済みのDriveオブジェクトであることを示し、Timer属性の編集時にのみ使用できる。
        /// </summary>
        private bool InsertDrive;

        /// <summary>
        /// 時刻テキストボックスの背景色を元に戻すときに使用します。
        /// </summary>
        private System.Windows.Media.Brush BackgroundBrush_Timer = null;
        #endregion

        #region 定数
        /// <summary>
        /// 時刻の最大値。
        /// </summary>
        public static readonly decimal TimerMax = CCommonDef.Chart_Time_Max;
        #endregion

        #region プロパティ
        /// <summary>
        /// Reads the project singleton on every access and throws NG when no project is loaded, so
        /// SetDriveData and the OK handler both need loaded project data.
        /// </summary>
        private CChartDef ChartDef
        {
            get
            {
                // チャート定義情報がない場合は例外
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return CData.GetInstance().ProjectData.ChartDef;
            }
        }

        /// <summary>
        /// チャートページ情報です。
        /// Drive情報挿入時に必要な情報です。
        /// </summary>
        public ChartPageInfo ChartPageInfo { get; private set; }
        /// <summary>
        /// 処理台を取得します。
        /// </summary>
        public CUnitDefBase UnitDef { get; private set; }
        /// <summary>
        /// ユーザーが修正・入力したDriveの内容と合致しているデータです。
        /// </summary>
        public CDriveDataBase DriveData { get; private set; }
        #endregion

        #region publicメソッド

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public TimerSetDlg()
        {
            // InitializeComponent must run before anything touches uiTextBox_Timer.
            InitializeComponent();

            DriveData = null;
            // Only SetDriveData sets DriveData and can set InsertDrive to true, so it must be
            // called before GetDriveData or the OK button is used.
            InsertDrive = false;
        }

        /// <summary>
        /// ダイアログに表示するパラメーターを設定します。
        /// </summary>
        /// <param name="in_ChartPageInfo">処理対象のチャートページ情報</param>
        /// <param name="in_DriveData">処理対象のDriveData</param>
        /// <param name="in_dcTimer">現在の時刻(チャート内の位置)</param>
        /// <param name="in_dcDefaultTimer">デフォルトの時刻(Driveの開始時刻。更新は行われないので注意)。nullならin_dcTimerが入るものとする。</param>
        public void SetDriveData(ChartPageInfo in_ChartPageInfo, CDriveDataBase in_DriveData,
            decimal in_dcTimer, decimal? in_dcDefaultTimer = null)
        {
            // The clone is assigned before the check, so a null clone or a negative in_dcTimer is
            // reported as PARAM_ERR.
            try
            {
                // 引数がおかしい場合は例外
                if ((DriveData = in_DriveData.Clone()) == null ||
                    0 > in_dcTimer)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // ウィンドウシステム上の位置情報など
                ChartPageInfo = in_ChartPageInfo;

                // Only the text box gets DefaultTimer; Timer keeps in_dcTimer, so the offset is
                // measured from in_dcTimer. With in_dcTimer 10 and default 5, leaving the box at
                // 5.00 moves the drive 5 earlier.
                decimal DefaultTimer;
                if (in_dcDefaultTimer != null)
                {
                    DefaultTimer = (decimal)in_dcDefaultTimer;
                }
                else
                {
                    DefaultTimer = in_dcTimer;
                }

                // 対象の処理台を取得する。
                UnitDef = ChartDef.GetUnitDef(in_ChartPageInfo.UnitType, in_ChartPageInfo.UnitNo);
                // The unit is looked up by the page's UnitType and UnitNo; a missing unit is a
                // PARAM_ERR.
                if (UnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 時刻を設定
                Timer = in_dcTimer;

                // チャートに存在しないDriveの場合は挿入として扱う。
                if (false == ChartDef.IsExistDriveData(in_ChartPageInfo, in_DriveData.StartTime))
                {
                    // Whether the drive exists is decided by its original StartTime on this page,
                    // and nothing in this class sets InsertDrive back to false.
                    InsertDrive = true;
                }

                // 時刻
                uiTextBox_Timer.Text = CCommon.DecimalToString(DefaultTimer, 2);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 編集した結果の時刻を取得します。
        /// </summary>
        public decimal GetTimer()
        {
            decimal dcTimer = 0;
            try
            {
                // No range check is done here; CheckValue_Timer has already normalised the text on
                // the OK path, and text that fails to parse is passed to ThrowException.
                dcTimer = decimal.Parse(this.uiTextBox_Timer.Text);

                return dcTimer;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
                return dcTimer;
            }
        }

        /// <summary>
        /// ユーザーが修正・入力したDriveの内容を取得します。
        /// </summary>
        /// <returns>編集したDriveデータ。元のドライブとスタート時刻が異なる場合は、リンク先の時刻も調整されています。</returns>
        public CDriveDataBase GetDriveData()
        {
            CDriveDataBase newDrive = null;
            try
            {
                //●Driveの開始時刻と停止時刻を変更し、
                //  リンク先の開始時刻を変更する
                //  （現在の時刻＋変更時刻で開始時刻を確定）。
                newDrive = DriveData.Clone();
                // A fresh clone is shifted each call, so the stored DriveData stays the original
                // and repeated calls give the same result. With Timer 12.50 and text 15.00 the
                // offset is 2.50, so start 12.50 becomes 15.00.
                decimal dcOffset = this.GetTimer() - Timer;
                newDrive.UpdateStartTime(newDrive.StartTime + dcOffset, true);

                // Every link destination moves by the same offset, keeping its distance to the
                // drive: a link at 20.00 becomes 22.50.
                foreach (CLinkCommandData LinkData in newDrive.LinkDstDataList)
                {
                    LinkData.StartTime = LinkData.StartTime + dcOffset;
                }

                return newDrive;
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);

                return newDrive;
            }

        }
        #endregion

        #region 内部処理

        /// <summary>
        /// 子要素からフォーカスが外れた場合のイベントハンドラです。
        /// 子要素から入力された値のチェックを行います。
        /// </summary>
        /// <param name="sender">イベントのスロー元</param>
        /// <param name="e">イベント情報</param>
        private void Children_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The result is ignored here; leaving the box only recolours or reformats it.
                this.CheckChildrenValue();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// UI属性から入力された値のチェックを行います。
        /// </summary>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckChildrenValue()
        {
            // Only the time field is checked, so the result is exactly CheckValue_Timer's result.
            int iErrFlag = 0;
            try
            {
                if (this.CheckValue_Timer())
                {
                    iErrFlag++;
                }

                return (iErrFlag > 0);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
                return (iErrFlag > 0);
            }
        }

        /// <summary>
        /// 時刻の属性値をチェックし誤っている場合は背景の色を換えます。
        /// </summary>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private Boolean CheckValue_Timer()
        {
            bool bRet = false;
            decimal decTemp = 0;
            try
            {
                // The original background is captured once, before it can be turned red, so that
                // later valid input restores it.
                if (BackgroundBrush_Timer == null)
                {
                    BackgroundBrush_Timer = this.uiTextBox_Timer.Background;
                }

                // Accepts values with up to two decimals from 0.00 to Chart_Time_Max inclusive.
                // Valid text is rewritten through DecimalToString with two digits, so GetTimer
                // parses the normalised form.
                if (CCommon.TryParseDecimal(uiTextBox_Timer.Text, 2, out decTemp) == true &&
                    0.00m <= decTemp && decTemp <= CCommonDef.Chart_Time_Max)
                {
                    this.uiTextBox_Timer.Background = BackgroundBrush_Timer;
                    this.uiTextBox_Timer.Text = CCommon.DecimalToString(decTemp, 2);
                }
                else
                {
                    // エラーの場合は赤くする
                    this.uiTextBox_Timer.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    // The text is left as typed so the user can correct it.
                    bRet = true;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
                return bRet;
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// 選別の属性を登録するイベントハンドラです。
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_e">イベント情報</param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                // Checking again here keeps invalid text away from the decimal.Parse in GetTimer.
                if (this.CheckChildrenValue())
                {
                    System.Windows.MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"),
                                                   App.GetTitle(),
                                                   MessageBoxButton.OK,
                                                   MessageBoxImage.Warning);
                    return;
                }

                Boolean bMaxFlag;
                // This local shadows the field: the local is the shifted copy, while
                // this.DriveData still holds the unshifted original.
                CDriveDataBase DriveData = GetDriveData();
                // A start time within range can still push the end past the limit, for example a
                // long drive moved close to Chart_Time_Max, so the end is checked on its own.
                if (DriveData.EndTime > CCommonDef.Chart_Time_Max)
                {
                    MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_TIMERSETDLG_MAXTIMEOVER"),
                                                  CCommon.DecimalToString(CCommonDef.Chart_Time_Max, 2)),
                                    App.GetTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The update path passes the original start time so the chart can find the
                // existing drive, and bMaxFlag chooses between the max-time message and the
                // collision message.
                if (false == InsertDrive)
                {// Drive変更
                    //●Drive変更不可の場合はメッセージを出す(時刻として表れない場合)
                    if (ChartDef.IsCanUpdateDriveData(ChartPageInfo, this.DriveData.StartTime,
                                                      DriveData, out bMaxFlag) == false)
                    {
                        if (bMaxFlag == true)
                        {
                            MessageBox.Show(
                                string.Format(YeResource.GetString("MESSAGE_TIMERSETDLG_MAXTIMEOVER"),
                                CCommon.DecimalToString(CCommonDef.Chart_Time_Max, 2)), App.GetTitle(),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MessageBox.Show(
                                YeResource.GetString("MESSAGE_TIMERSETDLG_COLLISIONDRIVE"), App.GetTitle(),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        return;
                    }
                }
                else
                {// Drive挿入
                    //●Drive挿入不可の場合はメッセージを出す(Driveが時刻として表れない場合)
                    if (ChartDef.IsCanInsertDrive(ChartPageInfo, DriveData) == false)
                    {
                        // For an insert, any rejection is shown as a collision.
                        MessageBox.Show(
                                YeResource.GetString("MESSAGE_TIMERSETDLG_COLLISIONDRIVE"), App.GetTitle(),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                // 正常終了
                this.DialogResult = true;
                // The caller is expected to read GetDriveData or GetTimer only after DialogResult
                // is true.
                this.Close();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

    }
}
