/*
 * Holds the application settings and raises a change event from the EditMode and ShowPreCycleTime
 * setters, but only when the value really changes. The other settings are plain auto-properties
 * with no notification. It also keeps a list of network adapter settings keyed by MacAddress:
 * SetBackupNetworkAdpterInfo inserts or replaces an entry, and GetBackupNetworkAdpterInfo looks
 * one up. Both pass any exception to CMAException.ThrowException. The list is created once in the
 * constructor, and its getter hands out that same list.
 */
using System;
using System.Collections.Generic;
using MAWorks.Function.Common;

namespace MAWorks.Data {
    /// <summary>
    /// アプリケーション設定情報(MAWorks.xml の ApplicationConfig)
    /// </summary>
    public class CConfig {

        #region デリゲート
        /// <summary>
        /// 編集モード変更通知イベントのデリゲート型
        /// </summary>
        /// <param name="in_EditMode">変更後の編集モード</param>
        public delegate void EditModeChangedEventHandler(EditModes in_EditMode);

        /// <summary>
        /// 前回サイクル時間表示有無変更通知イベントのデリゲート型
        /// </summary>
        /// <param name="in_bShowPreCycleTime">変更後の表示有無</param>
        public delegate void ShowPreCycleTimeChangedEventHandler(bool in_bShowPreCycleTime);
        #endregion

        #region イベント
        /// <summary>
        /// 編集モード変更通知イベント
        /// </summary>
        public event EditModeChangedEventHandler EditModeChanged;

        /// <summary>
        /// 前回サイクル時間表示有無変更通知イベント
        /// </summary>
        public event ShowPreCycleTimeChangedEventHandler ShowPreCycleTimeChanged;
        #endregion

        #region フィールド
        /// <summary>
        /// 編集モード
        /// </summary>
        private EditModes _EditMode;

        /// <summary>
        /// 前回サイクル時間の表示有無
        /// </summary>
        private bool _ShowPreCycleTime;

        /// <summary>
        /// ネットワークアダプタ設定のバックアップ(アプリ終了時の復帰用)
        /// </summary>
        private List<NetworkAdpterInfo> _BackupNetworkAdpterInfo;
        #endregion

        #region プロパティ
        /// <summary>
        /// 編集モード(変更時は EditModeChanged を発行)
        /// </summary>
        public EditModes EditMode {
            get {
                return this._EditMode;
            }
            set {
                // Assigning the current mode returns here, so listeners are told only about real
                // transitions, e.g. Standard to Standard raises nothing.
                if (this._EditMode == value) {
                    return;
                }
                // The field is written before the event fires, so a handler that reads EditMode
                // already sees the new mode.
                this._EditMode = value;
                // The event is null while nobody has subscribed, and then the notification is
                // skipped.
                if (this.EditModeChanged != null) {
                    this.EditModeChanged(this._EditMode);
                }
            }
        }

        /// <summary>
        /// MA側状態確認周期[ms]
        /// </summary>
        public int MASideCheckCycle { get; set; }

        /// <summary>
        /// 停止キーの案内を表示するか
        /// </summary>
        public bool AnnounceStopKey { get; set; }

        /// <summary>
        /// 前回サイクル時間を表示するか(変更時は ShowPreCycleTimeChanged を発行)
        /// </summary>
        public bool ShowPreCycleTime {
            get {
                return this._ShowPreCycleTime;
            }
            set {
                // Same rule as EditMode: an equal value is dropped, and ShowPreCycleTimeChanged
                // fires only after the field holds the new value.
                if (this._ShowPreCycleTime == value) {
                    return;
                }
                this._ShowPreCycleTime = value;
                if (this.ShowPreCycleTimeChanged != null) {
                    this.ShowPreCycleTimeChanged(this._ShowPreCycleTime);
                }
            }
        }

        /// <summary>
        /// プロジェクトファイルの参照フォルダ
        /// </summary>
        public string ProjectRefDirectory { get; set; }

        /// <summary>
        /// エクスポートファイルの参照フォルダ
        /// </summary>
        public string ExportRefDirectory { get; set; }

        /// <summary>
        /// 前回使用したネットワークアダプタ(MACアドレス)
        /// </summary>
        public string PreUseNetworkAdapter { get; set; }

        /// <summary>
        /// ネットワークアダプタ設定変更の案内を表示するか
        /// </summary>
        public bool AnnounceChangeNetwork { get; set; }

        /// <summary>
        /// ネットワークアダプタ設定のバックアップ一覧(アプリ終了時の復帰用)
        /// </summary>
        public List<NetworkAdpterInfo> BackupNetworkAdpterInfo {
            get {
                // Returns the stored list itself, so entries added or removed through it change
                // the backups that GetBackupNetworkAdpterInfo searches.
                return this._BackupNetworkAdpterInfo;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ(初期値は出荷時の MAWorks.xml と同じ)
        /// </summary>
        public CConfig() {
            // The backing fields are assigned directly, so construction raises neither change
            // event.
            this._EditMode = EditModes.Standard;
            this.MASideCheckCycle = CCommonDef.Config_MASideCheckCycle_Normal;
            this.AnnounceStopKey = true;
            this._ShowPreCycleTime = false;
            this.ProjectRefDirectory = "";
            this.ExportRefDirectory = "";
            this.PreUseNetworkAdapter = "";
            this.AnnounceChangeNetwork = true;
            // Starts empty, so GetBackupNetworkAdpterInfo returns false for every address until an
            // entry is registered.
            this._BackupNetworkAdpterInfo = new List<NetworkAdpterInfo>();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ネットワークアダプタ設定のバックアップを登録する(同じMACアドレスの情報は置き換える)
        /// </summary>
        /// <param name="in_Info">バックアップするネットワークアダプタ設定</param>
        public void SetBackupNetworkAdpterInfo(NetworkAdpterInfo in_Info) {
            try {
                // FindIndex gives the first entry with the same MacAddress, or -1. As long as
                // entries are added only here, the list holds at most one entry per address.
                int nIndex = this._BackupNetworkAdpterInfo.FindIndex(p => p.MacAddress == in_Info.MacAddress);
                if (nIndex >= 0) {
                    // Replacing in place keeps the position of the address's first registration.
                    this._BackupNetworkAdpterInfo[nIndex] = in_Info;
                } else {
                    this._BackupNetworkAdpterInfo.Add(in_Info);
                }
            } catch (Exception e) {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 指定MACアドレスのネットワークアダプタ設定のバックアップを取得する
        /// </summary>
        /// <param name="in_MacAddress">MACアドレス</param>
        /// <param name="out_Info">バックアップ情報(見つからない場合は既定値)</param>
        /// <returns>true:バックアップあり、false:なし</returns>
        public bool GetBackupNetworkAdpterInfo(string in_MacAddress, out NetworkAdpterInfo out_Info) {
            bool bRet = false;
            // The out parameter is assigned before the try, so it holds a freshly constructed
            // value even when no entry matches or the lookup throws.
            out_Info = new NetworkAdpterInfo();
            try {
                int nIndex = this._BackupNetworkAdpterInfo.FindIndex(p => p.MacAddress == in_MacAddress);
                if (nIndex >= 0) {
                    out_Info = this._BackupNetworkAdpterInfo[nIndex];
                    bRet = true;
                }
            } catch (Exception e) {
                CMAException.ThrowException(e);
            }
            // False means there is no backup for that address, and out_Info is then the
            // default-constructed value from above.
            return bRet;
        }
        #endregion
    }
}
