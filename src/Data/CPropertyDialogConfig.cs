namespace MAWorks.Data {
    /// <summary>
    /// プロパティ設定ダイアログの表示設定(サイズ、区切り位置)
    /// </summary>
    public class CPropertyDialogConfig {

        #region プロパティ
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 項目一覧とプロパティ領域の区切り位置
        /// </summary>
        public double SeparatePos { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_dbHeight">高さ</param>
        /// <param name="in_dbWidth">幅</param>
        /// <param name="in_dbSeparatePos">区切り位置</param>
        public CPropertyDialogConfig(double in_dbHeight, double in_dbWidth, double in_dbSeparatePos) {
            // The arguments come in the order height, width, separator position. They are stored
            // as given with no range check, and CWindowConfig relies on this order.
            this.Height = in_dbHeight;
            this.Width = in_dbWidth;
            this.SeparatePos = in_dbSeparatePos;
        }
        #endregion
    }
}
