/*
 * A window showing an emergency-stop notice with a checkbox. Setting IsHideMessage pushes the
 * value onto the checkbox, and clicking OK copies the checkbox back, sets DialogResult to true and
 * closes.
 */
namespace MAWorks.Presentation.MainArea.Dialogs
{
    using System;
    using System.Windows;

    using MAWorks.Function.Common;

    /// <summary>
    /// 非常停止告知メッセージ表示ダイアログ
    /// </summary>
    public partial class EmergencyStopMsgDlg : Window
    {

        /// <summary>
        /// IsHideMessage
        /// </summary>
        private bool _IsHideMessage;

        /// <summary>
        /// IsHideMessageプロパティ
        /// </summary>
        public bool IsHideMessage
        {
            get
            {
                return this._IsHideMessage;
            }

            set
            {
                this._IsHideMessage = value;
                // Keeps the checkbox matching a value set before the dialog is shown.
                this.uiCheck.IsChecked = this._IsHideMessage;
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EmergencyStopMsgDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OKボタンクリック時のイベント
        /// </summary>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                // チェックボックスの値を詰めます
                this._IsHideMessage = this.uiCheck.IsChecked.Value;


                this.DialogResult = true;
                // パネルを閉じ、続けます
                this.Close();
            }
            catch (Exception ex)
            {
                // Any failure in the handler goes to the shared exception helper.
                CMAException.ThrowException(ex);
            }
        }
    }
}
