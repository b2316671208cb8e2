/*
 * Edits a start position and the command speed used to move to it, each shown as a decimal with
 * three places. The setters keep a decimal field and its text box in step. Input is checked
 * whenever a child loses focus and again on OK, through CheckValue_Decimal. That method parses the
 * text, range-checks it, rewrites it in normalized form and paints the box red on error. The
 * decimal fields are refreshed from the text only on a successful OK, so the getters return the
 * last set or committed values, not the live text. CommandUnit only relabels the two unit
 * captions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// 開始位置定義ダイアログ
    /// サーボユニットの開始位置と、開始位置へ移動する指令速度を編集します。
    /// </summary>
    public partial class StartPosDefDlg : Window
    {
        #region 定数
        /// <summary>
        /// 開始位置の最小値(MAへは1000倍したInt32で転送)
        /// </summary>
        public static readonly decimal StartPosition_Min = -Int32.MaxValue / new Decimal(1000);
        /// <summary>
        /// 開始位置の最大値(MAへは1000倍したInt32で転送)
        /// </summary>
        public static readonly decimal StartPosition_Max = Int32.MaxValue / new Decimal(1000);
        /// <summary>
        /// 指令速度の最小値
        /// </summary>
        public static readonly decimal CommandSpeed_Min = CCommonDef.Servo_CommandSpeed_Min;
        /// <summary>
        /// 指令速度の最大値
        /// </summary>
        public static readonly decimal CommandSpeed_Max = CCommonDef.Servo_CommandSpeed_Max;
        #endregion

        #region メンバ変数
        /// <summary>
        /// 指令速度
        /// </summary>
        private decimal _CommandSpeed;
        /// <summary>
        /// 開始位置
        /// </summary>
        private decimal _StartPosition;
        /// <summary>
        /// 開始位置テキストボックスの背景色を元に戻すときに使用します。
        /// </summary>
        private Brush BackgroundBrush_StartPosition = null;
        /// <summary>
        /// 指令速度テキストボックスの背景色を元に戻すときに使用します。
        /// </summary>
        private Brush BackgroundBrush_CommandSpeed = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// 指令速度
        /// </summary>
        public decimal CommandSpeed
        {
            get
            {
                return this._CommandSpeed;
            }
            set
            {
                this._CommandSpeed = value;
                this.uiTextBox_CommandSpeed.Text = CCommon.DecimalToString(this._CommandSpeed, 3);
            }
        }

        /// <summary>
        /// 指令単位(単位表示に使用)
        /// </summary>
        public CommandUnits CommandUnit
        {
            set
            {
                this.uiLabel_StartPosition_Unit.Text = CCommon.GetCommandUnitString(value);
                // The speed caption puts the same unit string into the UNIT_PER_SEC resource
                // format, so one unit value drives both captions.
                this.uiLabel_CommandSpeed_Unit.Text = string.Format(YeResource.GetString("UNIT_PER_SEC"), CCommon.GetCommandUnitString(value));
            }
        }

        /// <summary>
        /// 開始位置
        /// </summary>
        public decimal StartPosition
        {
            get
            {
                return this._StartPosition;
            }
            set
            {
                this._StartPosition = value;
                this.uiTextBox_StartPosition.Text = CCommon.DecimalToString(this._StartPosition, 3);
            }
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StartPosDefDlg()
        {
            InitializeComponent();

            // Setting through the properties rather than the fields also writes the formatted zero
            // into both boxes, so the first check sees text the dialog itself produced.
            this.StartPosition = 0;
            this.CommandSpeed = 0;
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// UI属性から入力された値のチェックを行います。
        /// </summary>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckChildrenValue()
        {
            // Both checks run without short-circuiting, so each box is painted and normalized even
            // when the first one already failed. The result is true if either check failed.
            int iErrFlag = 0;
            try
            {
                if (this.CheckValue_StartPosition())
                {
                    iErrFlag++;
                }
                if (this.CheckValue_CommandSpeed())
                {
                    iErrFlag++;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (iErrFlag > 0);
        }

        /// <summary>
        /// 開始位置の値をチェックし誤っている場合は背景の色を換えます。
        /// </summary>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckValue_StartPosition()
        {
            return this.CheckValue_Decimal(this.uiTextBox_StartPosition, ref this.BackgroundBrush_StartPosition,
                                           StartPosDefDlg.StartPosition_Min, StartPosDefDlg.StartPosition_Max);
        }

        /// <summary>
        /// 指令速度の値をチェックし誤っている場合は背景の色を換えます。
        /// </summary>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckValue_CommandSpeed()
        {
            return this.CheckValue_Decimal(this.uiTextBox_CommandSpeed, ref this.BackgroundBrush_CommandSpeed,
                                           StartPosDefDlg.CommandSpeed_Min, StartPosDefDlg.CommandSpeed_Max);
        }

        /// <summary>
        /// テキストボックスの値(小数3桁)が範囲内かをチェックし、誤っている場合は背景の色を換えます。
        /// </summary>
        /// <param name="in_TextBox">チェックするテキストボックス</param>
        /// <param name="ref_BackgroundBrush">テキストボックスの元の背景色(未取得ならここで取得)</param>
        /// <param name="in_dcMin">最小値</param>
        /// <param name="in_dcMax">最大値</param>
        /// <returns>true:エラーあり、false:エラーなし</returns>
        private bool CheckValue_Decimal(TextBox in_TextBox, ref Brush ref_BackgroundBrush, decimal in_dcMin, decimal in_dcMax)
        {
            bool bRet = false;
            decimal dcValue = 0;
            try
            {
                // The first call stores the box's own background before anything can paint it red,
                // and later calls reuse that brush to restore the box. This is why each box has
                // its own brush field, passed in by ref.
                if (ref_BackgroundBrush == null)
                {
                    ref_BackgroundBrush = in_TextBox.Background;
                }

                // Both bounds are inclusive: for the start position, 2147483.647 passes and
                // 2147483.648 fails.
                if (CCommon.TryParseDecimal(in_TextBox.Text, 3, out dcValue)
                    && in_dcMin <= dcValue && dcValue <= in_dcMax)
                {
                    in_TextBox.Background = ref_BackgroundBrush;
                    // Rewriting the text in its formatted form means the OK handler later parses
                    // this normalized string rather than the raw input.
                    in_TextBox.Text = CCommon.DecimalToString(dcValue, 3);
                }
                else
                {
                    // エラーの場合は赤くする
                    in_TextBox.Background = new SolidColorBrush(Colors.Red);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return bRet;
        }
        #endregion

        #region イベントハンドラ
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
                // The result is ignored here, so losing focus only colors and normalizes the boxes
                // and never blocks leaving the field.
                this.CheckChildrenValue();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// OKボタンクリック時のイベントハンドラです。
        /// 入力値を確定してダイアログを閉じます。
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_e">イベント情報</param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                // A failed check keeps the dialog open with the wrong boxes still red, so the user
                // can correct them.
                if (this.CheckChildrenValue())
                {
                    MessageBox.Show(YeResource.GetString("MESSAGE_INVALID_VALUE"),
                                    App.GetTitle(),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                // The fields are assigned directly, not through the properties, because the boxes
                // already hold the validated, reformatted text.
                this._StartPosition = decimal.Parse(this.uiTextBox_StartPosition.Text);
                this._CommandSpeed = decimal.Parse(this.uiTextBox_CommandSpeed.Text);

                this.DialogResult = true;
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
