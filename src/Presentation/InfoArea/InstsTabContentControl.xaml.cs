/*
 * An info-area tab that lets the user pick how many columns (2, 4, 8, 16 or 32) of the input
 * status grid are visible. The choice is kept in sync with the shared info area configuration. On
 * the first Loaded event it fills the column combo box from the configured value and subscribes to
 * the configuration's column-change event, so changes made elsewhere update the combo text.
 * Picking an item stores it in the configuration and calls SetMonitorData, which shows only the
 * first N grid columns and binds the given DataTable as the grid's DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorksProvider;

namespace MAWorks.Presentation.InfoArea
{
    /// <summary>
    /// InstsTabContentControl.xaml の相互作用ロジック
    /// </summary>
    public partial class InstsTabContentControl : UserControl
    {
		#region メンバー変数
		/// <summary>
		/// Loaded初期フラグ
		/// </summary>
		private bool IsExecLoadedInit;

		/// <summary>
		/// 情報エリア設定
		/// </summary>
		private CInfoAreaConfig InfoAreaConfig
		{
			// Read through the CData singleton on every access rather than cached.
			get { return CData.GetInstance().Setting.WindowConfig.InfoAreaConfig; }
		}
		#endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InstsTabContentControl()
        {
            InitializeComponent();

			// Loaded can fire again each time the control re-enters the visual tree, so this flag
			// limits setup to the first time.
			IsExecLoadedInit = false;
        }


        #region メソッド
        /// <summary>
        /// 列数DropDownの配列を初期化する
        /// </summary>
        private void InitColComboBoxItem()
        {
			// These are the only column counts offered. They are boxed ints, which the
			// SelectionChanged handler unboxes directly.
			int[] itemArray = { 2, 4, 8, 16, 32 };

			try
			{
				// 列数DropDownの配列を初期化する
				uiComboBox_ColNum.SelectedValuePath = "Tag";
				// Clears the selection before the items are replaced.
				uiComboBox_ColNum.SelectedIndex = -1;
				uiComboBox_ColNum.ItemsSource = itemArray;

				// 設定済みの列数を画面にセットします
				uiComboBox_ColNum.Text = InfoAreaConfig.InputStatusColumnNum.ToString();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
        }
        #endregion


        #region イベントメソッド
        /// <summary>
        /// オープンイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
			try
			{
				// Without this guard, every later Loaded would add another subscription, and the
				// change handler would run once per subscription.
				if (IsExecLoadedInit)
				{
					// Loaded初期完了の場合、処理を返す
					return;
				}

				IsExecLoadedInit = true;

				// 列数DropDownの配列を初期化する
				InitColComboBoxItem();

				// 列数変更イベントを登録します。
				InfoAreaConfig.InputStatusColumnNumChanged += InfoAreaConfig_InputStatusColumnNumChanged;
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}		
		}

		/// <summary>
		/// 列数DropDownを変更します
		/// </summary>
		/// <param name="in_ColumnNum"></param>
		private void InfoAreaConfig_InputStatusColumnNumChanged(int in_ColumnNum)
		{
			try
			{
				// 列数表示を変更する
				uiComboBox_ColNum.Text = in_ColumnNum.ToString();
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

		/// <summary>
		/// 列数DropDownを変更します
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void uiComboBox_ColNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// SelectedItem is null while the selection is cleared, for example after
				// SelectedIndex = -1 during initialisation.
				if (uiComboBox_ColNum.SelectedItem == null)
				{
					return;
				}

				// 対象列数は選択値とする。
				InfoAreaConfig.InputStatusColumnNum = (int)uiComboBox_ColNum.SelectedItem;

				// Passes null as the data, so the grid's DataContext is cleared whenever the
				// column count changes through the combo box.
				SetMonitorData(null,InfoAreaConfig.InputStatusColumnNum);
			}
			catch (Exception ex)
			{
				CMAException.ThrowException(ex);
			}
		}

        /// <summary>
        /// モニター参照データを設定する
        /// </summary>
        /// <param name="in_dtMonitorData">モニター参照データ</param>
		/// <param name="in_nColNum">列数</param>
		public void SetMonitorData(System.Data.DataTable in_dtMonitorData, int in_nColNum)
        {
            try
            {
                // 表示列数分、表示する
                for (int i = 0; i < uiInstsGrid.Columns.Count; i++)
                {
                    DataGridColumn col = uiInstsGrid.Columns[i];
                    // Example: with 6 grid columns and in_nColNum = 4, columns 0–3 are shown and
                    // columns 4–5 are collapsed.
                    if (i < in_nColNum)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Collapsed;
                        // Only hidden columns get their width reset, so a column starts at 80 when
                        // a later, larger count shows it again.
                        col.Width = new DataGridLength(80);
                    }
                }

                // Assigned after the visibility loop; a null table leaves the grid without data.
                uiInstsGrid.DataContext = in_dtMonitorData;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
		#endregion

	}
}
