namespace MAWorks.Data.Command
{
    /// <summary>
    /// Undo/Redo用コマンドの基底クラス
    /// </summary>
    public abstract class CCommand : ICommand
    {
        #region プロパティ
        /// <summary>
        /// 編集結果を表示するビュー
        /// </summary>
        public ViewTypes ViewType { get; private set; }

        /// <summary>
        /// 編集データ種類
        /// </summary>
        public EditDataTypes EditDataType { get; private set; }

        /// <summary>
        /// 編集タイプ
        /// </summary>
        public EditTypes EditType { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_ViewType">編集表示のビュー</param>
        /// <param name="in_DataType">編集データ種類</param>
        /// <param name="in_EditType">編集タイプ</param>
        protected CCommand(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType)
        {
            this.ViewType = in_ViewType;
            this.EditDataType = in_DataType;
            this.EditType = in_EditType;
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コマンドの実行(Redo処理)
        /// </summary>
        public virtual void Execute()
        {
            // 基底クラスでの処理はなし(編集内容の反映は派生クラスで行う)
        }

        /// <summary>
        /// コマンド実行の取り消し(Undo処理)
        /// </summary>
        public virtual void UnExecute()
        {
            // 基底クラスでの処理はなし(編集内容の反映は派生クラスで行う)
        }
        #endregion
    }
}
