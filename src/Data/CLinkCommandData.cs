using System;
using MAWorks.Function.Common;

namespace MAWorks.Data {
    /// <summary>
    /// リンク始点・終点用データクラス
    /// </summary>
    public class CLinkCommandData {

        /// <summary>
        /// 単位情報の種類
        /// </summary>
        public UnitTypes UnitType;

        /// <summary>
        /// 単位情報の番号
        /// </summary>
        public int UnitNo;

        /// <summary>
        /// 時刻
        /// </summary>
        public decimal StartTime;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="in_UnitType">単位情報の種類</param>
        /// <param name="in_nUnitNo">単位情報の番号</param>
        /// <param name="in_dcStartTime">時刻</param>
        public CLinkCommandData(UnitTypes in_UnitType, int in_nUnitNo, decimal in_dcStartTime) {
            // No validation. The parameterless form passes Unknown, -1 and -1 as its unset values,
            // and these are stored as given.
            this.UnitType = in_UnitType;
            this.UnitNo = in_nUnitNo;
            this.StartTime = in_dcStartTime;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CLinkCommandData()
            : this(UnitTypes.Unknown, -1, -1) { }

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns>作成したクローン</returns>
        public CLinkCommandData Clone() {
            // Builds a new instance from the three field values, so reassigning a field on the
            // clone leaves the source untouched.
            CLinkCommandData NewCommander = null;
            try {
                NewCommander = new CLinkCommandData(this.UnitType, this.UnitNo, this.StartTime);
            } catch (Exception exp) {
                CMAException.ThrowException(exp);
            }
            return NewCommander;
        }
    }
}
