/*
 * Holds one signal's binding as a mutable record that other classes read and write through public
 * fields. Only ModuleId goes through a property, and its setter turns null into an empty string.
 * The constructor sets the text fields to empty strings, SignalType to Unknown and both numbers to
 * -1. Clone always copies the signal definition (type, ID, sub ID). Its flag decides whether the
 * module ID, station number and signal number are copied too.
 */
using MAWorks.Function.Common;

namespace MAWorks.Data{
    /// <summary>
    /// 信号の割付情報を保持する。
    /// 擬似的に構造体として見たいので、他クラスからのフィールドアクセスを中心とする。
    /// </summary>
    public class CBindInfo {
        /// <summary>
        /// 信号種別
        /// </summary>
        public SignalTypes SignalType;
        /// <summary>
        /// 信号ID
        /// </summary>
        public string SignalId;
        /// <summary>
        /// 信号サブID
        /// </summary>
        public string SignalSubId;
        /// <summary>
        /// モジュール定義ID
        /// </summary>
        private string _ModuleId;
        /// <summary>
        /// Any null assigned here is stored as an empty string, so after construction this getter
        /// returns a string, never null.
        /// </summary>
        public string ModuleId {
            get {
                return _ModuleId;
            }
            set {
                if (value == null) {
                    value = "";
                }
                _ModuleId = value;
            }
        }
        /// <summary>
        /// 局番号
        /// </summary>
        public int StationNo;
        /// <summary>
        /// 信号番号
        /// </summary>
        public int SignalNo;
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CBindInfo() {
            // -1 is the default for StationNo and SignalNo, and a clone that skips them keeps this
            // value.
            SignalType = SignalTypes.Unknown;
            SignalId = "";
            SignalSubId = "";
            // This assignment goes through the ModuleId setter rather than the backing field.
            ModuleId = "";
            StationNo = -1;
            SignalNo = -1;
        }
        /// <summary>
        /// 構造体もどきなので、クローンメソッドを用意する。
        /// </summary>
        /// <param name="in_bSignalDefInfoOnly">true:信号定義情報以外のフィールドは引き継がない。</param>
        /// <returns></returns>
        public CBindInfo Clone(bool in_bSignalDefInfoOnly=false) {
            CBindInfo retClone = new CBindInfo();
            retClone.SignalType = SignalType;
            retClone.SignalId = SignalId;
            retClone.SignalSubId = SignalSubId;
            // When in_bSignalDefInfoOnly is true, these fields stay at constructor defaults. For
            // example, cloning an instance with StationNo 3 and ModuleId "A" gives StationNo -1
            // and ModuleId "".
            if (!in_bSignalDefInfoOnly) {
                retClone.ModuleId = ModuleId;
                retClone.StationNo  = StationNo;
                retClone.SignalNo   = SignalNo;
            }
            return retClone;
        }
    }
}
