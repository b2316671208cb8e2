/*
 * A row control for one output signal: it pairs a device combo box with a signal-number combo box,
 * plus a send area that is shown only while online. SetDeviceInfo rebuilds the device list with a
 * leading "undefined" entry and tries to restore the previous device and signal selection.
 * Choosing a device rebuilds the signal numbers 1..OutputSignalNum through InitSignalItems, which
 * uses a reference counter to mute SignalNoChanged while it runs. Pressing and releasing the send
 * button raise SendSignal with true and then false. SetOverlapStatu paints both combo boxes red or
 * restores their saved background.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MAWorks.Function.Common;
using MAWorks.Data;
using MAWorks.Resources;

namespace MAWorks.Presentation.MainArea.BindTab
{
    /// <summary>
    /// OutputSignalListItem.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputSignalListItem : UserControl, ISignalListItem
    {
        // 出力ONイベントハンドラ
        public delegate void SendSignalEventHandler(Object in_sender, bool in_bSignal);


        #region ISignalListItem メンバ

        /// <summary>
        /// 入力信号かどうか取得
        /// </summary>
        public bool InputSignal
        {
            // Always false, because this item only ever represents an output signal.
            get { return false; }
            // set はなし
        }


        /// <summary>
        /// 信号種正取得/設定
        /// </summary>
        public SignalTypes SignalType
        {
            // SignalType, SignalId and SignalSubId are plain stored values for callers; nothing in
            // this class reads them.
            get;
            set;
        }

        /// <summary>
        /// 信号IDの取得/設定
        /// </summary>
        public string SignalId
        {
            get;
            set;
        }

        /// <summary>
        /// 信号サブIDの取得/設定
        /// </summary>
        public string SignalSubId
        {
            get;
            set;
        }

        /// <summary>
        /// 信号名称取得/設定
        /// </summary>
        public string SignalName
        {
            // The name has no backing field; it lives directly in the label's text.
            get { return this.uiLabel_SignalName.Text; }
            set { this.uiLabel_SignalName.Text = value; }
        }

        /// <summary>
        /// 信号ツールチップ取得/設定
        /// </summary>
        public object SignalToolTip
        {
            get { return this.uiLabel_SignalName.ToolTip; }
            set { this.uiLabel_SignalName.ToolTip = value; }
        }

        /// <summary>
        /// 選択中の信号番号取得/設定
        /// </summary>
        public int SelectSignalNo
        {
            // Reads and writes go straight to the signal combo box. Reading gives -1 when nothing
            // is selected. Writing a number that is not in the list leaves no selection.
            get { return GetSignalNo(); }
            set { SetSignalNo(value); }
        }


        /// <summary>
        /// Backing field, written only at the end of the IsOnline setter.
        /// </summary>
        bool _IsOnline;

        /// <summary>
        /// オンライン状態取得/設定
        /// </summary>
        public bool IsOnline
        {
            get { return _IsOnline; }
            set
            {
                // Offline, the device can be edited. Signal numbers are enabled only when an entry
                // past index 0 is selected, because index 0 is the "undefined" entry that
                // SetDeviceInfo inserts. The send area is hidden.
                if (!value)
                {
                    this.uiComboBox_Device.IsEnabled = true;
                    if (this.uiComboBox_Device.SelectedIndex <= 0) { this.uiComboBox_SignalNo.IsEnabled = false; }
                    else { this.uiComboBox_SignalNo.IsEnabled = true; }
                    this.uiSignalSendArea.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // Online, both selections are locked. The send area is made visible unless the
                    // selected device ID is empty, as it is for the "undefined" entry; in that
                    // case the area keeps its previous visibility.
                    this.uiComboBox_Device.IsEnabled = false;
                    this.uiComboBox_SignalNo.IsEnabled = false;

                    // 出力ボタン表示
                    string strDeviceId;
                    int nStationNo;
                    GetSelectDevice(out strDeviceId, out nStationNo);
                    if (strDeviceId != "") { this.uiSignalSendArea.Visibility = System.Windows.Visibility.Visible; }
                }

                // Stored last, so setting the same value again still reapplies the UI state.
                _IsOnline = value;
            }
        }


        // 装置変更イベント
        public event DeviceChangedEventHandler DeviceChanged;

        // 信号番号変更イベント
        public event SignalNoChangedEventHandler SignalNoChanged;


        /// <summary>
        /// 出力イベント
        /// </summary>
        public event SendSignalEventHandler SendSignal;


        /// <summary>
        /// 装置情報設定
        /// </summary>
        /// <param name="in_DeviceInfoList">装置情報リスト</param>
        public void SetDeviceInfo(List<BindDeviceInfo> in_DeviceInfoList)
        {
            try
            {
                // A null list is rejected with PARAM_ERR before any UI is touched.
                if (in_DeviceInfoList == null) { CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR); }

                // Works on a copy, so inserting the "undefined" entry does not change the caller's
                // list.
                List<BindDeviceInfo> DeviceList = new List<BindDeviceInfo>(in_DeviceInfoList);

                // 現在の選択情報を退避
                string strRetainDeviceId;
                int nRetainStationNo;
                // The current selection is captured before ItemsSource is cleared, because
                // clearing the source discards the selection.
                GetSelectDevice(out strRetainDeviceId, out nRetainStationNo);
                int nRetainSignalNo = GetSignalNo();

                this.uiComboBox_Device.BeginInit();

                // Each entry is shown by its DeviceDispName.
                this.uiComboBox_Device.DisplayMemberPath = "DeviceDispName";

                // 装置欄クリア
                this.uiComboBox_Device.ItemsSource = null;

                // 装置欄を構築
                List<Object> ObjectList = new List<Object>();

                // The "undefined" entry has an empty ID, StationNo -1 and no signals. These are
                // the same values SelectDevice normalises a null ID and a station of 0 or less to,
                // so an empty selection is restored onto this entry. Selecting it gives an empty,
                // disabled signal list.
                BindDeviceInfo Device = new BindDeviceInfo();
                Device.DeviceDispName = YeResource.GetString("UNDEFINED");
                Device.DeviceID = "";
                Device.StationNo = -1;
                Device.InputSignalNum = 0;
                Device.OutputSignalNum = 0;

                // 装置なしを追加
                DeviceList.Insert(0, Device);

                // Entries keep the caller's order after the "undefined" entry at index 0.
                for (int i = 0; i < DeviceList.Count; i++)
                {
                    Device = DeviceList[i];
                    ObjectList.Add(Device);
                }

                this.uiComboBox_Device.ItemsSource = ObjectList;

                // 元の選択状態に可能なら変更
                if (SelectDevice(strRetainDeviceId, nRetainStationNo))
                {
                    // The signal number is restored only if the same ID and station still exist.
                    // Example: A/2 with signal 3 was selected, and the new list has A/2 with 4
                    // outputs. A/2 is reselected, signals 1..4 are rebuilt, and 3 is selected
                    // again. If A/2 now has 2 outputs, no signal ends up selected.
                    SetSignalNo(nRetainSignalNo);
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
            finally
            {
                // In finally, so EndInit always pairs the BeginInit, even when building the list
                // throws.
                this.uiComboBox_Device.EndInit();
            }
        }


        /// <summary>
        /// 選択中の装置情報を取得
        /// </summary>
        /// <param name="out_strDeviceId">サーボユニットID</param>
        /// <param name="out_nStationNo">局番</param>
        public void GetSelectDevice(out string out_strDeviceId, out int out_nStationNo)
        {
            // These defaults, null and -1, are what callers get when no device is selected.
            out_strDeviceId = null;
            out_nStationNo = -1;

            try
            {
                // With no selected item, the method returns the defaults above.
                if (this.uiComboBox_Device.SelectedItem == null && !(this.uiComboBox_Device.SelectedItem is BindDeviceInfo)) { return; }

                BindDeviceInfo Device = (BindDeviceInfo)this.uiComboBox_Device.SelectedItem;
                out_strDeviceId = Device.DeviceID;
                out_nStationNo = Device.StationNo;
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }


        /// <summary>
        /// 任意の装置情報を選択する
        /// </summary>
        /// <param name="in_strDeviceID">選択する装置ID</param>
        /// <param name="in_nStationNo">選択する装置ポート番号</param>
        /// <returns>選択有無(false=対象がいなかったため、未選択の状態)</returns>
        public bool SelectDevice(string in_strDeviceID, int in_nStationNo)
        {
            bool bResult = false;

            try
            {
                // Normalising here lets a null ID, or a station of 0 or less, match the
                // "undefined" entry.
                if (in_strDeviceID == null) { in_strDeviceID = ""; }
                if (in_nStationNo <= 0) { in_nStationNo = -1; }

                // The selection is cleared first, so it stays -1 when nothing matches and the
                // finally block can fall back.
                this.uiComboBox_Device.SelectedIndex = -1;
                foreach (Object obj in this.uiComboBox_Device.Items)
                {
                    if (obj is BindDeviceInfo)
                    {
                        BindDeviceInfo Device = (BindDeviceInfo)obj;
                        // A match needs both the ID and the station number; the first match wins.
                        if (Device.DeviceID == in_strDeviceID &&
                            Device.StationNo == in_nStationNo)
                        {
                            this.uiComboBox_Device.SelectedItem = obj;
                            bResult = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
            finally
            {
                // Leaves the "undefined" entry at index 0 selected when no match was found; the
                // method still returns false in that case.
                if (this.uiComboBox_Device.SelectedIndex < 0)
                {
                    this.uiComboBox_Device.SelectedIndex = 0;
                }
            }

            return bResult;
        }

        #endregion


        /// <summary>
        /// A reference count rather than a flag, so nested suppressions stay in effect until every
        /// one is released. Setting true adds one and setting false subtracts one.
        /// </summary>
        int _StopBindEventReferenceCount;
        private bool StopBindEvent
        {
            get { return _StopBindEventReferenceCount > 0; }
            set
            {
                if (value == false) { _StopBindEventReferenceCount--; }
                else { _StopBindEventReferenceCount++; }

                // The clamp stops an unmatched release from pushing the count below zero.
                if (_StopBindEventReferenceCount < 0) { _StopBindEventReferenceCount = 0; }
            }
        }


        bool _IsBoldSignalName;

        /// <summary>
        /// The setter recolours the label at once.
        /// </summary>
        public bool IsBoldSignalName
        {
            get { return _IsBoldSignalName; }
            set 
            { 
                _IsBoldSignalName = value;
                UpdateBoldStatus();
            }
        }



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OutputSignalListItem()
        {
            InitializeComponent();

            // Runs the offline branch: the device combo is enabled, the signal combo is disabled
            // because nothing is selected yet, and the send area is hidden.
            IsOnline = false;

            _StopBindEventReferenceCount = 0;

            _IsBoldSignalName = false;
            UpdateBoldStatus();
        }


        /// <summary>
        /// 信号名称の太字状態を更新する
        /// </summary>
        private void UpdateBoldStatus()
        {
            // Only the foreground colour changes: black normally, RGB(78,98,208) when the flag is
            // set.
            if (!IsBoldSignalName) 
            {
                this.uiLabel_SignalName.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black); 
            }
            else
            {
                this.uiLabel_SignalName.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(78, 98, 208));
            }
        }


        /// <summary>
        /// 信号番号設定を出力信号数で更新
        /// </summary>
        /// <param name="in_unSignalNum">出力信号数</param>
        private void InitSignalItems(uint in_unSignalNum)
        {
            try
            {
                // Mutes SignalNoChanged while ItemsSource and SelectedIndex change, so rebuilding
                // does not report intermediate selections.
                StopBindEvent = true;

                this.uiComboBox_SignalNo.BeginInit();

                // 信号番号欄クリア
                this.uiComboBox_SignalNo.ItemsSource = null;

                // 信号番号欄を構築
                List<Object> ObjectList = new List<Object>();

                // Numbers run from 1 to the count inclusive. A count of 3 gives 1, 2, 3; a count
                // of 0 gives an empty list.
                for (int i = 1; i <= in_unSignalNum; i++)
                {
                    ObjectList.Add(i);
                }

                this.uiComboBox_SignalNo.ItemsSource = ObjectList;

                // 信号番号欄の選択状態を変更
                if (ObjectList.Count > 0) 
                {
                    // The first number is selected automatically and the combo is enabled. This
                    // happens even while online; the IsOnline setter only applies its locking when
                    // it is set.
                    this.uiComboBox_SignalNo.SelectedIndex = 0;
                    this.uiComboBox_SignalNo.IsEnabled = true;
                }
                else 
                {
                    this.uiComboBox_SignalNo.SelectedIndex = -1;
                    this.uiComboBox_SignalNo.IsEnabled = false;
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
            finally
            {
                this.uiComboBox_SignalNo.EndInit();
                // Released in finally, so the counter returns to its earlier value even when an
                // exception occurs.
                StopBindEvent = false;
            }
        }


        /// <summary>
        /// 現在選択されている信号番号を取得
        /// </summary>
        /// <returns>信号番号</returns>
        private int GetSignalNo()
        {
            int nSignalNo = -1;

            try
            {
                // Items are boxed ints; anything else, including no selection, yields -1.
                if (!(this.uiComboBox_SignalNo.SelectedItem is int)) { return nSignalNo; }

                nSignalNo = (int)this.uiComboBox_SignalNo.SelectedItem;
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }

            return nSignalNo;
        }


        /// <summary>
        /// 信号番号を設定
        /// </summary>
        /// <param name="in_nSignalNo">信号番号</param>
        private void SetSignalNo(int in_nSignalNo)
        {
            try
            {
                // The selection is cleared first, so a number that is not in the list leaves
                // nothing selected.
                this.uiComboBox_SignalNo.SelectedIndex = -1;
                foreach (Object obj in this.uiComboBox_SignalNo.Items)
                {
                    if (obj is int)
                    {
                        if ((int)obj == in_nSignalNo)
                        {
                            this.uiComboBox_SignalNo.SelectedItem = obj;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }


        // UI装置欄選択変更イベント
        private void uiComboBox_Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Ignores the null selection that occurs while SelectDevice resets the index to
                // -1.
                if (!(this.uiComboBox_Device.SelectedItem is BindDeviceInfo)) { return; }
                // The signal list is rebuilt before DeviceChanged is raised, so listeners read
                // signal 1 after a move to a device with outputs, or -1 after a move to the
                // "undefined" entry.
                BindDeviceInfo Device = (BindDeviceInfo)this.uiComboBox_Device.SelectedItem;

                // 選択装置情報により信号一覧を更新
                InitSignalItems(Device.OutputSignalNum);

                // バインドイベント停止中か？
                if (StopBindEvent) { return; }

                // イベントを出力
                if (DeviceChanged != null) { DeviceChanged(this); }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }


        // 信号番号選択変更イベント
        private void uiComboBox_SignalNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stays silent while InitSignalItems holds the suppression counter.
            try
            {
                // バインドイベント停止中か？
                if (StopBindEvent) { return; }

                // イベントを出力
                if (SignalNoChanged != null) { SignalNoChanged(this); }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }


        // 出力ON開始
        private void uiButton_SendSignal_ON_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ONイベント通知
                if (this.SendSignal != null)
                {
                    // Pressing the button raises true and releasing it raises false (below), so
                    // the output stays on only while the button is held.
                    this.SendSignal(this, true);
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }

        

        // 出力ON状態解除
        private void uiButton_SendSignal_ON_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // OFFイベント通知
                if (this.SendSignal != null)
                {
                    this.SendSignal(this, false);
                }
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }


        /// <summary>
        /// The original device-combo background, captured on the first SetOverlapStatu call so it
        /// can be restored later.
        /// </summary>
        Brush ComboBox_Background;

        /// <summary>
        /// ListItemに指令が重複して割り当てられていることを示すか
        /// </summary>
        /// <param name="in_IsOverlap">指令が重複して割り当てられていることを示すかどうか</param>
        public void SetOverlapStatu(bool in_IsOverlap)
        {
            try
            {
                // 背景色レジューム用へ退避
                if (ComboBox_Background == null) { ComboBox_Background = this.uiComboBox_Device.Background; }

                // 背景色は元の色かエラー色か
                Brush solidcolor;
                // With no overlap, the saved original brush comes back; otherwise both combos turn
                // red.
                if (!in_IsOverlap) { solidcolor = ComboBox_Background; }
                else { solidcolor = new SolidColorBrush(Colors.Red); }

                // 装置欄と信号欄は同じ色
                this.uiComboBox_Device.Background = solidcolor;
                this.uiComboBox_SignalNo.Background = solidcolor;
            }
            catch (Exception err)
            {
                CMAException.ThrowException(err);
            }
        }

    }
}
