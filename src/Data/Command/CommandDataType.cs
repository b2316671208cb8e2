namespace MAWorks.Data.Command
{
    /// <summary>
    /// 編集タイプ
    /// </summary>
    public enum EditTypes
    {
        /// <summary>
        /// 追加
        /// </summary>
        Add,

        /// <summary>
        /// 変更
        /// </summary>
        Modify,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,
    }


    /// <summary>
    /// 編集データ種類
    /// </summary>
    public enum EditDataTypes
    {
        /// <summary>
        /// チャート
        /// </summary>
        Chart,

        /// <summary>
        /// ユニット定義
        /// </summary>
        Unit,

        /// <summary>
        /// ドライブ指令
        /// </summary>
        Drive,

        /// <summary>
        /// リンク指令
        /// </summary>
        Link,

        /// <summary>
        /// 接続定義
        /// </summary>
        Bind,
    }


    /// <summary>
    /// 編集表示のビュー
    /// </summary>
    public enum ViewTypes
    {
        /// <summary>
        /// Ribbon
        /// </summary>
        Ribbon,

        /// <summary>
        /// チャート
        /// </summary>
        Chart,

        /// <summary>
        /// ユニット接続、信号接続
        /// </summary>
        Bind,
    }
}
