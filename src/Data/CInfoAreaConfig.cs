/*
 * Holds the information area's height and the column counts of its input and output status
 * displays. Each column-count setter stores the new value and then raises its own change event,
 * but only when the value differs, so handlers see the updated property and get no call for a
 * no-op assignment. Height is a plain property with no notification. The constructor sets height
 * 200 and 8 columns for each display through the fields, so it raises no events.
 */
namespace MAWorks.Data {
    /// <summary>
    /// 情報領域の表示設定
    /// </summary>
    public class CInfoAreaConfig {

        #region デリゲート
        /// <summary>
        /// 入力状態表示の列数変更通知イベントのデリゲート型
        /// </summary>
        /// <param name="in_ColumnNum">変更後の列数</param>
        public delegate void InputStatusColumnNumChangedEventHandler(int in_ColumnNum);

        /// <summary>
        /// 出力状態表示の列数変更通知イベントのデリゲート型
        /// </summary>
        /// <param name="in_ColumnNum">変更後の列数</param>
        public delegate void OutputStatusColumnNumChangedEventHandler(int in_ColumnNum);
        #endregion

        #region イベント
        /// <summary>
        /// 入力状態表示の列数変更通知イベント
        /// </summary>
        public event InputStatusColumnNumChangedEventHandler InputStatusColumnNumChanged;

        /// <summary>
        /// 出力状態表示の列数変更通知イベント
        /// </summary>
        public event OutputStatusColumnNumChangedEventHandler OutputStatusColumnNumChanged;
        #endregion

        #region フィールド
        /// <summary>
        /// 入力状態表示の列数
        /// </summary>
        private int _InputStatusColumnNum;

        /// <summary>
        /// 出力状態表示の列数
        /// </summary>
        private int _OutputStatusColumnNum;
        #endregion

        #region プロパティ
        /// <summary>
        /// 情報領域の高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 入力状態表示の列数(変更時は InputStatusColumnNumChanged を発行)
        /// </summary>
        public int InputStatusColumnNum {
            get {
                return this._InputStatusColumnNum;
            }
            set {
                // There is no range check: zero or negative counts are stored and passed to
                // handlers as given.
                if (this._InputStatusColumnNum == value) {
                    return;
                }
                // The count is stored before the event fires, so a handler that reads
                // InputStatusColumnNum gets the new count.
                this._InputStatusColumnNum = value;
                if (this.InputStatusColumnNumChanged != null) {
                    this.InputStatusColumnNumChanged(this._InputStatusColumnNum);
                }
            }
        }

        /// <summary>
        /// 出力状態表示の列数(変更時は OutputStatusColumnNumChanged を発行)
        /// </summary>
        public int OutputStatusColumnNum {
            get {
                return this._OutputStatusColumnNum;
            }
            set {
                // Same rule as the input count: an equal value is ignored, and any other int is
                // stored and announced.
                if (this._OutputStatusColumnNum == value) {
                    return;
                }
                this._OutputStatusColumnNum = value;
                if (this.OutputStatusColumnNumChanged != null) {
                    this.OutputStatusColumnNumChanged(this._OutputStatusColumnNum);
                }
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ(初期値は出荷時の MAWorks.xml と同じ)
        /// </summary>
        public CInfoAreaConfig() {
            this.Height = 200;
            this._InputStatusColumnNum = 8;
            this._OutputStatusColumnNum = 8;
        }
        #endregion
    }
}
