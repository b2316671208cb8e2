/*
 * A WPF text box that accepts only the ASCII digits 0 to 9. Typed text is filtered in
 * OnPreviewTextInput, and the space key in OnPreviewKeyDown. Pasted text is checked by a pasting
 * handler registered in the constructor. All three checks rely on IsNumericText, and exceptions in
 * each handler are passed to CMAException.ThrowException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MAWorks.Function.Common;

namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// 数字のみ入力可能なテキストボックス
    /// (IPAddressBoxの各オクテット入力欄)
    /// </summary>
    public class NumericTextBox : TextBox
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumericTextBox()
        {
            // 貼り付け時のチェックを登録
            DataObject.AddPastingHandler(this, this.NumericTextBox_Pasting);
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// 文字入力前の処理
        /// 数字以外の入力を無効にします。
        /// </summary>
        /// <param name="e">イベント情報</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            try
            {
                // Marking the event handled stops the text before it is inserted. For example, "a"
                // or a full-width "１" is rejected because only '0' to '9' pass.
                if (!this.IsNumericText(e.Text))
                {
                    e.Handled = true;
                }
                base.OnPreviewTextInput(e);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// キー押下前の処理
        /// スペースキーはTextInputを通らないため、ここで無効にします。
        /// </summary>
        /// <param name="e">イベント情報</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
                base.OnPreviewKeyDown(e);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 貼り付け時の処理
        /// 数字以外を含む文字列の貼り付けを取り消します。
        /// </summary>
        /// <param name="sender">イベントのスロー元</param>
        /// <param name="e">イベント情報</param>
        private void NumericTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                // The "as string" cast yields null if the data is not a string, and IsNumericText
                // treats null as non-numeric, so such a paste is cancelled.
                string strText = e.DataObject.GetData(DataFormats.UnicodeText) as string;
                if (!this.IsNumericText(strText))
                {
                    // The whole paste is rejected, so pasting "12a" inserts nothing rather than
                    // "12".
                    e.CancelCommand();
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// 文字列が数字(0～9)のみで構成されているかを返します。
        /// </summary>
        /// <param name="in_strText">チェックする文字列</param>
        /// <returns>true:数字のみ、false:数字以外を含む(または空)</returns>
        private bool IsNumericText(string in_strText)
        {
            // Null or empty counts as non-numeric, which also cancels an empty paste.
            if (string.IsNullOrEmpty(in_strText))
            {
                return false;
            }

            foreach (char c in in_strText)
            {
                // Each char is compared by code value, so "255" passes while "-1" or "2.5" fails
                // at the first non-digit.
                if (c < '0' || '9' < c)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
