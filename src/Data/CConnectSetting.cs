/*
 * Stores the PC-to-MA connection settings: a short history of recently used address sets,
 * direct-entry strings for changing the MA's address, and a group of wk_ fields.
 * CConnectionHistory is one address set; its == and != compare all four strings by value, while
 * Equals and GetHashCode keep the reference-based behaviour of object. AddConnectionHistory uses
 * that value comparison so the same set is not stacked twice at the head of the list, and it trims
 * the list to at most two entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using MAWorks.Function.Common;

namespace MAWorks.Data {
    /// <summary>
    /// 通信設定リスト
    /// </summary>
    public class CConnectionHistory {
        /// <summary>
        /// 文字列で格納したPC IPアドレス
        /// </summary>
        public string PC_IPAddress;

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public string PC_SubnetMask;

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        public string PC_DefaultGateway;

        /// <summary>
        /// 文字列で格納したMA IPアドレス
        /// </summary>
        public string MA_IPAddress;

        /// <summary>
        /// ==演算子のオーバーロード
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool operator ==(CConnectionHistory c1, CConnectionHistory c2) {
            // Two references to the same object, including two nulls, are equal. One null and one
            // non-null fall through and stay unequal. Otherwise all four strings must match by
            // value.
            bool EQ = false;
            if (Object.ReferenceEquals(c1, c2)) {
                EQ = true;
            } else if ((object)c1 != null && (object)c2 != null) {
                if (c1.PC_IPAddress == c2.PC_IPAddress 
                    && c1.PC_SubnetMask == c2.PC_SubnetMask
                        && c1.PC_DefaultGateway == c2.PC_DefaultGateway
                            && c1.MA_IPAddress == c2.MA_IPAddress) {
                    EQ = true;
                }
            }
            return EQ;
        }

        /// <summary>
        /// !=演算子のオーバーロード
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool operator !=(CConnectionHistory c1, CConnectionHistory c2) {
            // Starts from true and clears it in exactly the cases where == sets true, so a != b is
            // always the negation of a == b.
            bool EQ = true;
            if (Object.ReferenceEquals(c1, c2)) {
                EQ = false;
            } else if ((object)c1 != null && (object)c2 != null) {
                if (c1.PC_IPAddress == c2.PC_IPAddress
                    && c1.PC_SubnetMask == c2.PC_SubnetMask
                        && c1.PC_DefaultGateway == c2.PC_DefaultGateway
                            && c1.MA_IPAddress == c2.MA_IPAddress) {
                    EQ = false;
                }
            }
            return EQ;
        }

        /// <summary>
        /// パラメータなしのコンストラクタ
        /// </summary>
        public CConnectionHistory() {
            // Fields start as empty strings, so two freshly built instances are equal under == and
            // !=.
            this.PC_IPAddress = "";
            this.PC_SubnetMask = "";
            this.PC_DefaultGateway = "";
            this.MA_IPAddress = "";
        }

        /// <summary>
        /// このインスタンスのハッシュコードとして機能します。
        /// </summary>
        /// <returns>現在の System.Object のハッシュ コードを保持する 32 ビット符号付き整数。</returns>
        public override int GetHashCode() {
            // The hash of object is kept, so two instances that are equal under == can still hash
            // differently, and Equals and hash-based collections treat them as distinct.
            return base.GetHashCode();
        }

        /// <summary>
        /// 指定したオブジェクトが現在のオブジェクトと等しいかどうかを確認します。
        /// </summary>
        /// <param name="obj">現在のオブジェクトと比較する object。</param>
        /// <returns>指定した object が現在の object と等しい場合は true。それ以外の場合は false。</returns>
        public override bool Equals(object obj) {
            return base.Equals(obj);
        }

    }

    /// <summary>
    /// 通信設定情報クラス
    /// PCとMAの通信設定
    /// </summary>
    public class CConnectSetting {
        /// <summary>
        /// 接続リスト
        /// </summary>
        public List<CConnectionHistory> ConnectHistory;

        /// <summary>
        /// MAのIPアドレス(直接入力用)
        /// </summary>
        public string MAChg_IPAddress;

        /// <summary>
        /// サブネットマスク(直接入力用)
        /// </summary>
        public string MAChg_SubnetMask;

        /// <summary>
        /// デフォルトゲートウェイ(直接入力用)
        /// </summary>
        public string MAChg_DefaultGateway;

        /// <summary>
        /// MA通信設定(IP変更手順前か)
        /// </summary>
        public bool wk_MAChg_IsChange;

        /// <summary>
        /// MA通信設定(IP変更手順前)
        /// </summary>
        public UInt32 wk_MAChg_IPAddress;

        /// <summary>
        /// MA通信設定(IP変更手順前)
        /// </summary>
        public UInt32 wk_MAChg_SubnetMask;

        /// <summary>
        /// MA通信設定(IP変更手順前)
        /// </summary>
        public UInt32 wk_MAChg_DefaultGateway;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CConnectSetting() {
            this.ConnectHistory = new List<CConnectionHistory>();
            this.ConnectHistory.Clear();
            this.MAChg_IPAddress = "";
            this.MAChg_SubnetMask = "";
            this.MAChg_DefaultGateway = "";
            this.wk_MAChg_IsChange = true;
            this.wk_MAChg_IPAddress = 0;
            this.wk_MAChg_SubnetMask = 0;
            this.wk_MAChg_DefaultGateway = 0;
        }

        /// <summary>
        /// 接続履歴を先頭に追加する
        /// </summary>
        /// <param name="in_Add">追加する接続履歴</param>
        public void AddConnectionHistory( CConnectionHistory in_Add) {
            CConnectionHistory Temp = null;
            try {
                // An empty list takes the entry directly, since there is no head to compare
                // against.
                if (this.ConnectHistory.Count <= 0) {
                    this.ConnectHistory.Add(in_Add);
                } else {
                    Temp = this.ConnectHistory[0];
                    // The overloaded == leaves a value-identical set at the head alone. Only the
                    // head is checked, not the second entry.
                    if (Temp == in_Add) {
                        return;
                    } else {
                        this.ConnectHistory.Insert(0, in_Add);
                        // After the insert the list holds at most three entries, and removing
                        // index 2 trims it back to two. For example, [A,B] plus C becomes [C,A,B]
                        // and then [C,A], and [A,B] plus a copy of B becomes [B,A,B] and then
                        // [B,A].
                        if (this.ConnectHistory.Count >= 3) {
                            this.ConnectHistory.RemoveAt(2);
                        }
                    }
                }
            } catch (System.Exception exp) {
                // Any exception from the list operations is handed to CMAException.ThrowException.
                CMAException.ThrowException(exp);
            }
            
        }
    }
}
