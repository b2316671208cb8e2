/*
 * Holds a project's communication settings: one CConnectSetting for the link between MA and PC,
 * and a list of CMA_PLC_ConnectSetting entries for the PLC/MA links. The constructor creates both
 * empty, so neither starts null. Entries in the list are looked up by their No value rather than
 * by their position.
 */
using System;
using System.Collections.Generic;
using MAWorks.Function.Common;

namespace MAWorks.Data {
    /// <summary>
    /// プロジェクトに持っている通信設定情報
    /// </summary>
    public class CCommunicationSetting {
        /// <summary>
        /// MA-PC間の通信設定
        /// </summary>
        public CConnectSetting ConnectSetting { get; set; }

        /// <summary>
        /// PLC/MA間の通信設定情報
        /// </summary>
        public List<CMA_PLC_ConnectSetting> MA_PLC_ConnectSetting { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CCommunicationSetting() {
            ConnectSetting = new CConnectSetting();
            MA_PLC_ConnectSetting = new List<CMA_PLC_ConnectSetting>();
            MA_PLC_ConnectSetting.Clear();
        }

        /// <summary>
        /// PLC/MA間の通信設定情報を返す
        /// </summary>
        /// <param name="in_nNo">取得するNO</param>
        /// <returns>PLC/MA間の通信設定情報</returns>
        public CMA_PLC_ConnectSetting GetMA_PLC_ConnectSetting(int in_nNo) {
            // Stays null when no entry matches, so callers must handle a null result. If several
            // entries share the same No, the first in list order wins.
            CMA_PLC_ConnectSetting wk_MA_PLC_ConnectSetting = null;
            try {
                foreach (CMA_PLC_ConnectSetting wk_Setting in this.MA_PLC_ConnectSetting) {
                    if (wk_Setting.No == in_nNo) {
                        wk_MA_PLC_ConnectSetting = wk_Setting;
                        break;
                    }
                }
            } catch (System.Exception exp) {
                CMAException.ThrowException(exp);
            }
            return wk_MA_PLC_ConnectSetting;
        }
    }
}
