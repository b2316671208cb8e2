/*
 * A modal dialog for entering a time in seconds through a minutes box and a seconds box. Setting
 * Value splits the seconds across the two boxes, and GetTime combines the boxes again. On lost
 * focus and on OK, each box is range-checked and its text rewritten; bad boxes turn red, and valid
 * boxes get back the background saved at the first check. The combined total is also checked
 * against Chart_Time_Max. On OK, the optional CheckValue delegate can reject the value; otherwise
 * Value is stored, DialogResult is set to true and the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.Dialogs {
	/// <summary>
	/// TimeInputDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class TimeInputDlg:System.Windows.Window {
		//-------------------------------------------------------------------
		// 定義
		//-------------------------------------------------------------------
		public static readonly decimal Time_Min_Max = (CCommonDef.Chart_Time_Max / 60);
		/// <summary>
		/// The largest seconds value with two decimals that is still below one full minute.
		/// </summary>
		public static readonly decimal Time_Sec_Max = 59.99M;
		public static readonly decimal Time_Max = CCommonDef.Chart_Time_Max;

		// 値チェック用デリゲート
		public delegate bool CheckValueDelegate(decimal in_dcValue);
		/// <summary>
		/// Return true to reject the entered seconds and keep the dialog open; leaving this null
		/// skips the extra check.
		/// </summary>
		public CheckValueDelegate CheckValue;

		//-------------------------------------------------------------------
		// 変数
		//-------------------------------------------------------------------
		private decimal _Value;

		// 背景色情報
		private Brush BackgroundBrush_Time_Min = null;
		/// <summary>
		/// The minutes and seconds brushes stay null until the first check saves each box's own
		/// background, which is restored once an error is corrected.
		/// </summary>
		private Brush BackgroundBrush_Time_Sec = null;

		//-------------------------------------------------------------------
		// 外部公開インターフェース
		//-------------------------------------------------------------------
		/// <summary>
		/// 時間値
		/// </summary>
		public decimal Value {
			get { return _Value; }
			// Setting Value rewrites both text boxes; the OK handler writes _Value directly, so it
			// leaves the boxes as they are.
			set {
				_Value = value;
				SetTime(_Value);
			}
		}

		//-------------------------------------------------------------------
		// 基本
		//-------------------------------------------------------------------
		public TimeInputDlg()
		{
			InitializeComponent();
			// This has to follow InitializeComponent, because SetTime writes to the text boxes;
			// both boxes start at zero.
			Value = 0;
			CheckValue = null;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 時間(hms -> m,s)表示
		/// </summary>
		/// <param name="in_dcTime">時間</param>
		//--------------------------------------------------------------------
		private void SetTime(decimal in_dcTime)
		{
			try {
				decimal dcMin;
				decimal dcSec;
				
				// Decimal remainder keeps the fraction: 125.5 gives seconds 5.5 and minutes (125.5
				// - 5.5) / 60 = 2.
				dcSec = in_dcTime % 60;
				dcMin = (in_dcTime - dcSec) / 60;

				uiTextBox_Time_Min.Text = CCommon.DecimalToString(dcMin, 0);
				uiTextBox_Time_Sec.Text = CCommon.DecimalToString(dcSec, 2);
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
		
		//--------------------------------------------------------------------
		/// <summary>
		/// 時間(m,s -> hms)取得
		/// </summary>
		//--------------------------------------------------------------------
		private decimal GetTime()
		{
			decimal dcVal = 0;

			try {
				decimal dcMin;
				// Unparsable text in either box raises an error instead of returning 0, so callers
				// validate the boxes first.
				if(CCommon.TryParseDecimal(uiTextBox_Time_Min.Text, 0, out dcMin) == false){
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				decimal dcSec;
				if(CCommon.TryParseDecimal(uiTextBox_Time_Sec.Text, 2, out dcSec) == false){
					CMAException.ThrowMAException(MAWErrorCode.NG);
				}

				// Minutes 2 and seconds 5.5 give 125.5.
				dcVal = dcMin * 60 + dcSec;
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}

			return dcVal;
		}

		//-------------------------------------------------------------------
		// フォーカスによるチェック
		//-------------------------------------------------------------------
		private void Children_LostFocus(object sender, RoutedEventArgs e)
		{
			try {
				// 各テキスト項目に対しチェック呼び出し
				CheckChildrenValue();
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}
		}

		private Boolean CheckChildrenValue()
		{
			Int32 nErrCnt = 0;

			try {
				// 各テキストの入力範囲など形式チェック
				if(CheckValue_Time_Min() == true) {
					// All three checks always run, so every bad box is marked red at once; the
					// result is true when any check failed.
					nErrCnt++;
				}
				if(CheckValue_Time_Sec() == true) {
					nErrCnt++;
				}

				if(CheckValue_Time() == true) {
					nErrCnt++;
				}
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}

			return (nErrCnt > 0);
		}

		/// <summary>
		/// テキストボックスの値チェック : 時間[分]
		/// </summary>
		/// <returns>true:入力エラー、false:正常入力</returns>
		private Boolean CheckValue_Time_Min() 
		{
			Boolean bRetVal = false;
			decimal dValue = 0;
			
			try {
				if(BackgroundBrush_Time_Min == null){
					BackgroundBrush_Time_Min = uiTextBox_Time_Min.Background;
				}
				
				// Minutes must parse and lie between 0 and Time_Min_Max; valid text is rewritten
				// in normalized form.
				if(CCommon.TryParseDecimal(uiTextBox_Time_Min.Text, 0, out dValue) == true
					&& 0.00M <= dValue && dValue <= Time_Min_Max)
				{
					uiTextBox_Time_Min.Background = BackgroundBrush_Time_Min;
					uiTextBox_Time_Min.Text = CCommon.DecimalToString(dValue, 0);
				} else {
					// 入力値が間違っているばあいは色を変
					uiTextBox_Time_Min.Background = new SolidColorBrush(Colors.Red);
					bRetVal = true;
				}
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}

			return bRetVal;
		}

		/// <summary>
		/// テキストボックスの値チェック : 時間[秒]
		/// </summary>
		/// <returns>true:入力エラー、false:正常入力</returns>
		private Boolean CheckValue_Time_Sec() 
		{
			Boolean bRetVal = false;
			decimal dValue = 0;
			
			try {
				if (BackgroundBrush_Time_Sec == null){
					BackgroundBrush_Time_Sec = uiTextBox_Time_Sec.Background;
				}
	
				// Seconds must parse and lie between 0 and 59.99; valid text is rewritten in
				// normalized form.
				if(CCommon.TryParseDecimal(uiTextBox_Time_Sec.Text, 2, out dValue) == true
					&& 0.00M <= dValue && dValue <= Time_Sec_Max)
				{
					uiTextBox_Time_Sec.Background = BackgroundBrush_Time_Sec;
					uiTextBox_Time_Sec.Text = CCommon.DecimalToString(dValue, 2);
				} else {
					// 入力値が間違っているばあいは色を変
					uiTextBox_Time_Sec.Background = new SolidColorBrush(Colors.Red);
					bRetVal = true;
				}
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}

			return bRetVal;
		}

		/// <summary>
		/// テキストボックスの値チェック : 時間[時/分/秒]
		/// ※分/秒の各テキストボックスの形式チェック完了後に実施すること
		/// </summary>
		/// <returns>true:入力エラー、false:正常入力</returns>
		private Boolean CheckValue_Time() 
		{
			Boolean bRetVal = false;
			decimal dValue = 0;
			
			try {
				if(BackgroundBrush_Time_Min == null){
					BackgroundBrush_Time_Min = uiTextBox_Time_Min.Background;
				}
				if(BackgroundBrush_Time_Sec == null){
					BackgroundBrush_Time_Sec = uiTextBox_Time_Sec.Background;
				}
				
				// 分／秒のチェックを通過していること
				if(CheckValue_Time_Min() == true || CheckValue_Time_Sec() == true) {
					return bRetVal;
				}

				// 分／秒から時／分／秒を取得	
				dValue = GetTime();

				// 時間チェック
				if(0.00M <= dValue && dValue <= Time_Max) {
					uiTextBox_Time_Min.Background = BackgroundBrush_Time_Min;
					uiTextBox_Time_Sec.Background = BackgroundBrush_Time_Sec;
				} else {
					// 経過時間の入力値が間違っている場合は色を変更
					uiTextBox_Time_Min.Background = new SolidColorBrush(Colors.Red);
					uiTextBox_Time_Sec.Background = new SolidColorBrush(Colors.Red);
					bRetVal = true;
				}
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}

			return bRetVal;
		}
		
		//-------------------------------------------------------------------
		/// <summary>
		/// OKボタンClickイベント
		/// </summary>
		//-------------------------------------------------------------------
		private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
		{
			try {
				// Any invalid box shows a warning and keeps the dialog open.
				if(CheckChildrenValue()) {
					MessageBox.Show(
						YeResource.GetString("MESSAGE_INVALID_VALUE"),
						App.GetTitle(),
						MessageBoxButton.OK,
						MessageBoxImage.Warning);
					return;
				}

				// The delegate receives the combined seconds; when it returns true the dialog
				// simply stays open and shows no message here.
				if(CheckValue !=null && CheckValue(GetTime())){
					return;
				}

				// The value goes straight into the field, because the boxes already show it after
				// validation.
				_Value = GetTime();
				this.DialogResult = true;

				Close();
			}
			catch(Exception ex) {
				CMAException.ThrowException(ex);
			}
		}
	}
}
