/*
 * A user control with three buttons that add a servo, an input or an output unit to the UnitList
 * it was given. InitItem has to run before a click, because the click handlers call the stored
 * list without a null check. UpdateAll enables a button only when a list is set, CData holds a
 * project, and the list reports it can take another unit of that type. Every method except the
 * constructor and SetHeaderWidth passes exceptions to CMAException.ThrowException.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// ユニット追加用のユニットリストアイテム
    /// </summary>
    public partial class AddUnitListItem : UserControl, IUnitListItemBase
    {
        #region メンバー変数
        /// <summary>
        /// ユニットリスト
        /// </summary>
        private UnitList _UnitList = null;
        #endregion

        #region メンバー関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AddUnitListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="in_UnitList">ユニットリスト</param>
        public void InitItem(UnitList in_UnitList)
        {
            try
            {
                // Only the reference is stored; the buttons keep their current state until
                // UpdateAll is called.
                this._UnitList = in_UnitList;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ヘッダ部の横幅を指定した値に変更する
        /// </summary>
        /// <param name="in_dbWidth">設定する横幅px</param>
        public void SetHeaderWidth(double in_dbWidth)
        {
            // ヘッダー幅を設定する
            this.uiHeaderAreaColDef.Width = new GridLength(in_dbWidth);
        }

        /// <summary>
        /// 全体更新
        /// ユニット種別ごとに追加可能かどうかでボタンの有効/無効を切り替えます。
        /// (オンライン中などユニットリスト自体が編集不可の場合は、UnitListが親要素ごと無効にします)
        /// </summary>
        public void UpdateAll()
        {
            try
            {
                // プロジェクトが無い場合は追加できない
                if ((this._UnitList == null) || (CData.GetInstance().ProjectData == null))
                {
                    // All three buttons are disabled together when either the list or the project
                    // is missing, and the method returns before querying the list.
                    this.uiButton_AddServoUnit.IsEnabled = false;
                    this.uiButton_AddInputUnit.IsEnabled = false;
                    this.uiButton_AddOutputUnit.IsEnabled = false;
                    return;
                }

                // 登録数が上限に達したユニット種別は追加できない
                this.uiButton_AddServoUnit.IsEnabled = this._UnitList.IsCanAddUnit(UnitTypes.ServoUnit);
                // Each type is checked separately, so a list that is full for servo units disables
                // only the servo button.
                this.uiButton_AddInputUnit.IsEnabled = this._UnitList.IsCanAddUnit(UnitTypes.InputUnit);
                this.uiButton_AddOutputUnit.IsEnabled = this._UnitList.IsCanAddUnit(UnitTypes.OutputUnit);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// サーボユニット追加ボタンクリック時の処理
        /// </summary>
        private void uiButton_AddServoUnit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If InitItem has not run, this call on a null list throws, and the exception goes
                // to CMAException.ThrowException.
                this._UnitList.AddServoUnit();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 入力ユニット追加ボタンクリック時の処理
        /// </summary>
        private void uiButton_AddInputUnit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._UnitList.AddInputUnit();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 出力ユニット追加ボタンクリック時の処理
        /// </summary>
        private void uiButton_AddOutputUnit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._UnitList.AddOutputUnit();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
        #endregion
    }
}
