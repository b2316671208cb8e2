/*
 * Wraps two text boxes as a small modal editor for a title and a detail string. The caller sets
 * CommentTitle and CommentDetail before showing the dialog and reads them back after ShowDialog
 * returns true. The properties read and write the boxes directly, so there is no separate stored
 * copy and each read returns whatever the box holds at that moment.
 */
using System;
using System.Windows;

using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.Dialogs
{
    /// <summary>
    /// コメント編集ダイアログ
    /// ドライブのコメント(タイトル・詳細)を編集します。
    /// </summary>
    public partial class CommentEditDlg : Window
    {
        #region プロパティ
        /// <summary>
        /// コメントタイトル
        /// </summary>
        public string CommentTitle
        {
            get
            {
                return this.uiTextBox_CommentTitle.Text;
            }
            set
            {
                this.uiTextBox_CommentTitle.Text = value;
            }
        }

        /// <summary>
        /// コメント詳細
        /// </summary>
        public string CommentDetail
        {
            get
            {
                return this.uiTextBox_CommentDetail.Text;
            }
            set
            {
                this.uiTextBox_CommentDetail.Text = value;
            }
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommentEditDlg()
        {
            InitializeComponent();
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// OKボタンクリック時のイベントハンドラ
        /// 入力内容を確定してダイアログを閉じます。
        /// </summary>
        /// <param name="in_sender">イベントのスロー元</param>
        /// <param name="in_e">イベント情報</param>
        private void uiOkButton_Click(object in_sender, RoutedEventArgs in_e)
        {
            try
            {
                // Setting DialogResult to true makes ShowDialog return true; any other way of
                // closing makes it return false, so callers should treat anything but true as
                // cancel.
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
