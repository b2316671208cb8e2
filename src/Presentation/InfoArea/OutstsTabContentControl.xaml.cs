/*
 * Tab content that shows the output status grid and lets the user choose how many of its columns
 * are visible. The column count is kept in the shared window settings reached through the CData
 * singleton. The combo box writes that count when the selection changes, and a settings event
 * pushes later changes back into the combo box. The first Loaded event fills the combo box and
 * subscribes to that event. SetMonitorData applies a column count and binds a DataTable to the
 * grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;
using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.InfoArea {
    /// <summary>
    /// 出力状態画面のタブコンテンツ
    /// </summary>
	public partial class OutstsTabContentControl : UserControl {

        /// <summary>
        /// フォームのLoad発生フラグ
        /// </summary>
        private bool IsExecLoadedInit;
        /// <summary>
        /// インフォメーションエリアの設定
        /// </summary>
        private CInfoAreaConfig InfoAreaConfig {
            get {
                return CData.GetInstance().Setting.WindowConfig.InfoAreaConfig;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OutstsTabContentControl() {
            this.InitializeComponent();
            IsExecLoadedInit = false;
        }
        /// <summary>
        /// 列数コンボボックスを初期化する。
        /// </summary>
        private void InitColComboBoxItem() {
            // Only these five counts are offered. The items are boxed ints, which lets the
            // selection handler cast SelectedItem straight to int.
            int[] aryItem = new int[] { 2, 4, 8, 16, 32 };
            try {
                this.uiComboBox_ColNum.SelectedValuePath = "Tag";
                this.uiComboBox_ColNum.SelectedIndex = -1;
                this.uiComboBox_ColNum.ItemsSource = aryItem;
                this.uiComboBox_ColNum.Text = this.InfoAreaConfig.OutputStatusColumnNum.ToString();
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
        /// <summary>
        /// Loaded イベントのイベント ハンドラ
        /// </summary>
        /// <param name="sender">イベント ハンドラが添付されているオブジェクト。</param>
        /// <param name="e">イベント条件を報告するイベント データ。</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Loaded can fire again when the control re-enters the visual tree. The flag
                // limits setup to one run, so the settings event handler is never attached twice.
                if (this.IsExecLoadedInit) { return; }
                this.IsExecLoadedInit = true;
                // 列数コンボボックスを初期化する
                this.InitColComboBoxItem();
                // イベントハンドラ追加
                this.InfoAreaConfig.OutputStatusColumnNumChanged += new CInfoAreaConfig.OutputStatusColumnNumChangedEventHandler(InfoAreaConfig_OutputStatusColumnNumChanged);
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
        /// <summary>
        /// 出力情報列数変更イベント。
        /// </summary>
        /// <param name="in_ColumnNum">変更後の列数</param>
        void InfoAreaConfig_OutputStatusColumnNumChanged(int in_ColumnNum) {
            try {
                // Keeps the box in step when the count is changed somewhere other than this
                // control.
                this.uiComboBox_ColNum.Text = in_ColumnNum.ToString();
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// SelectionChanged イベントのイベント ハンドラ
        /// </summary>
        /// <param name="sender">イベント ハンドラが添付されているオブジェクト。</param>
        /// <param name="e">イベント条件を報告するイベント データ。</param>
        private void uiComboBox_ColNum_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // SelectedItem is null while nothing is selected, for example after SelectedIndex
                // is reset to -1, and such changes are ignored.
                if (this.uiComboBox_ColNum.SelectedItem == null) {
                    return;
                }
                // 選択した列数を設定にセット
                this.InfoAreaConfig.OutputStatusColumnNum = (int)this.uiComboBox_ColNum.SelectedItem;
                // 出力状態画面のデータ更新
                this.SetMonitorData(null, this.InfoAreaConfig.OutputStatusColumnNum);
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }

        /// <summary>
        /// 出力状態一覧データをセットする。
        /// </summary>
        /// <param name="in_dtMonitorData">出力状態一覧データ</param>
        /// <param name="in_nColNum">列数</param>
        public void SetMonitorData(DataTable in_dtMonitorData, int in_nColNum) {
            try {
                for (int iDataCnt = 0; iDataCnt < this.uiOutstsGrid.Columns.Count; iDataCnt++) {
                    DataGridColumn colItem = this.uiOutstsGrid.Columns[iDataCnt];
                    // Columns with an index below the count are shown and the rest are collapsed.
                    // With a count of 4, columns 0 to 3 stay visible, and every later column is
                    // hidden and set to a width of 80.
                    if (iDataCnt < in_nColNum) {
                        colItem.Visibility = Visibility.Visible;
                    } else {
                        colItem.Visibility = Visibility.Collapsed;
                        colItem.Width = 80;
                    }
                }
                this.uiOutstsGrid.DataContext = in_dtMonitorData;
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
        }
    }
}
