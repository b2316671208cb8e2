using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MAWorks.Data;

namespace MAWorks.Presentation.MainArea.BindTab
{
    #region 各種イベントハンドラ

    // 装置変更イベントハンドラ
    public delegate void DeviceChangedEventHandler(Object in_sender);


    // 信号番号変更イベントハンドラ
    public delegate void SignalNoChangedEventHandler(Object in_sender);

    #endregion



    /// <summary>
    /// 任意の信号リストインターフェース
    /// </summary>
    public interface ISignalListItem
    {
        #region プロパティ

        /// <summary>
        /// 入力信号かどうか取得
        /// </summary>
        bool InputSignal { get; }

        /// <summary>
        /// 信号種正取得/設定
        /// </summary>
        SignalTypes SignalType { get;set; }

        /// <summary>
        /// 信号IDの取得/設定
        /// </summary>
        string SignalId { get; set; }

        /// <summary>
        /// 信号サブIDの取得/設定
        /// </summary>
        string SignalSubId { get; set; }

        /// <summary>
        /// 信号名称取得/設定
        /// </summary>
        string SignalName { get; set; }

        /// <summary>
        /// 信号ツールチップ取得/設定
        /// </summary>
        object SignalToolTip { get; set; }

        /// <summary>
        /// 選択中の信号番号取得/設定
        /// </summary>
        int SelectSignalNo { get; set; }

        /// <summary>
        /// オンライン状態取得/設定
        /// </summary>
        bool IsOnline { get; set; }

        #endregion


        #region メソッド

        /// <summary>
        /// 装置情報設定
        /// </summary>
        /// <param name="in_DeviceInfoList">装置情報リスト</param>
        void SetDeviceInfo(List<BindDeviceInfo> in_DeviceInfoList);


        /// <summary>
        /// 選択中の装置情報を取得
        /// </summary>
        /// <param name="out_strDeviceId">サーボユニットID</param>
        /// <param name="out_nStationNo">局番</param>
        void GetSelectDevice(out string out_strDeviceId, out int out_nStationNo);


        /// <summary>
        /// 任意の装置情報を選択する
        /// </summary>
        /// <param name="in_strDeviceId">選択する装置ID</param>
        /// <param name="in_nStationNo">選択する装置ポート番号</param>
        /// <returns>選択有無(false=対象が見つからなかったため、未選択の状態)</returns>
        bool SelectDevice(string in_strDeviceId, int in_nStationNo);


        /// <summary>
        /// ListItemに指令が重複して割り当てられていることを示すか
        /// </summary>
        /// <param name="in_IsOverlap">指令が重複して割り当てられていることを示すかどうか</param>
        void SetOverlapStatu(bool in_IsOverlap);

        #endregion



    }
}
