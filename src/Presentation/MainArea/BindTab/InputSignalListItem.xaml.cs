/*
 * One row of the input-signal binding list, made of a name label, a device combo box, a
 * signal-number combo box and two LED images. SetDeviceInfo fills the device list behind a
 * placeholder entry at index 0 and tries to restore the previous device and signal number.
 * Choosing a device rebuilds the signal numbers 1..InputSignalNum through InitSignalItems and
 * raises DeviceChanged; picking a number raises SignalNoChanged. The StopBindEvent counter
 * silences those notifications while the control rebuilds its own lists. IsOnline locks both combo
 * boxes and drives SignalStatus, which decides which LED image is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Resources;


namespace MAWorks.Presentation.MainArea.BindTab
{
    /// <summary>
    /// InputSignalListItem.xaml の相互作用ロジック
    /// </summary>
    public partial class InputSignalListItem : UserControl, ISignalListItem
    {
        /// <summary>
        /// Constant true for this input-side list item.
        /// </summary>
        public bool InputSignal
        {
            get { return true; }
        }

        public SignalTypes SignalType { get; set; }

        public string SignalId { get; set; }

        public string SignalSubId { get; set; }

        public string SignalName
        {
            get
            {
                return this.uiLabel_SignalName.Text;
            }
            set
            {
                this.uiLabel_SignalName.Text = value;
            }
        }

        public object SignalToolTip
        {
            get
            {
                return this.uiLabel_SignalName.ToolTip;
            }
            set
            {
                this.uiLabel_SignalName.ToolTip = value;
            }
        }

        /// <summary>
        /// Reads and writes the selected number in the signal combo box; -1 means none is selected,
        /// and writing a number that is not in the list leaves nothing selected.
        /// </summary>
        public int SelectSignalNo
        {
            get
            {
                return GetSignalNo();
            }
            set
            {
                SetSignalNo(value);
            }
        }

        private bool _IsOnline = false;
        public bool IsOnline
        {
            get
            {
                return this._IsOnline;
            }
            set
            {
                // Offline unlocks the device box but unlocks the signal box only when a real
                // device is chosen (index above 0, past the placeholder), and hides both LEDs.
                // Online locks both boxes and shows the OFF LED until SignalStatus is set again.
                if (!value)
                {
                    this.uiComboBox_Device.IsEnabled = true;
                    if (this.uiComboBox_Device.SelectedIndex <= 0)
                    {
                        this.uiComboBox_SignalNo.IsEnabled = false;
                    }
                    else
                    {
                        this.uiComboBox_SignalNo.IsEnabled = true;
                    }

                    SignalStatus = null;
                }
                else
                {
                    this.uiComboBox_Device.IsEnabled = false;
                    this.uiComboBox_SignalNo.IsEnabled = false;

                    SignalStatus = false;
                }
                this._IsOnline = value;
            }
        }

        private bool? _SignalStatus = null;
        public bool? SignalStatus
        {
            get
            {
                return this._SignalStatus;
            }
            set
            {
                this._SignalStatus = value;

                // null hides both LED images, false shows only the OFF image, and true shows only
                // the ON image.
                if (!value.HasValue)
                {
                    this.uiImage_LED_OFF.Visibility = Visibility.Hidden;
                    this.uiImage_LED_ON.Visibility = Visibility.Hidden;
                    return;
                }

                if (!value.Value)
                {
                    this.uiImage_LED_OFF.Visibility = Visibility.Visible;
                    this.uiImage_LED_ON.Visibility = Visibility.Hidden;

                    return;
                }

                if (value.Value)
                {
                    this.uiImage_LED_OFF.Visibility = Visibility.Hidden;
                    this.uiImage_LED_ON.Visibility = Visibility.Visible;
                    return;
                }
            }
        }

        public event DeviceChangedEventHandler DeviceChanged;
        public event SignalNoChangedEventHandler SignalNoChanged;

        private int _StopBindEventReferenceCount = 0;
        /// <summary>
        /// Suppression is counted, so nested true settings need matching false settings before
        /// events flow again; extra false settings are clamped at zero. Example: true, true, false
        /// leaves the count at 1, and events stay blocked.
        /// </summary>
        private bool StopBindEvent
        {
            get
            {
                return (this._StopBindEventReferenceCount > 0);
            }
            set
            {
                if (!value)
                {
                    this._StopBindEventReferenceCount--;
                }
                else
                {
                    this._StopBindEventReferenceCount++;
                }

                if (this._StopBindEventReferenceCount < 0)
                {
                    this._StopBindEventReferenceCount = 0;
                }
            }
        }

        private bool _IsBoldSignalName = false;
        public bool IsBoldSignalName
        {
            get
            {
                return this._IsBoldSignalName;
            }
            set
            {
                this._IsBoldSignalName = value;
                UpdateBoldStatus();
            }
        }

        public InputSignalListItem()
        {
            InitializeComponent();

            // Starts offline, which enables the device box, disables the signal box while no real
            // device is chosen, and hides both LEDs.
            this.IsOnline = false;

            this._StopBindEventReferenceCount = 0;

            this._IsBoldSignalName = false;
            UpdateBoldStatus();
        }

        /// <summary>
        /// Only the label's foreground changes: it is black when IsBoldSignalName is false and the
        /// fixed colour RGB(78, 98, 208) otherwise; the font weight is not touched.
        /// </summary>
        private void UpdateBoldStatus()
        {
            if (!this.IsBoldSignalName)
            {
                this.uiLabel_SignalName.Foreground = new SolidColorBrush(Colors.Black);
            }
            else
            {
                this.uiLabel_SignalName.Foreground = new SolidColorBrush(Color.FromRgb(78, 98, 208));
            }
        }

        /// <summary>
        /// Rebuilds the device list from a shallow copy of in_DeviceInfoList, so the placeholder
        /// insert does not alter the caller's list; null input fails with PARAM_ERR.
        /// </summary>
        public void SetDeviceInfo(List<BindDeviceInfo> in_DeviceInfoList)
        {
            try
            {
                if (in_DeviceInfoList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                List<BindDeviceInfo> l_DeviceInfoList = new List<BindDeviceInfo>(in_DeviceInfoList);

                // 選択済みのデバイスIDとステーション番号を取得する。
                string DeviceID;
                int Station;
                // The current device and signal number are read before ItemsSource is replaced,
                // because resetting ItemsSource drops the selection.
                this.GetSelectDevice(out DeviceID, out Station);

                // 現在選択されているシグナル番号を取得する。
                int l_nSignalNo = GetSignalNo();

                // 空文字のDeviceInfo要素を挿入。
                uiComboBox_Device.BeginInit();

                uiComboBox_Device.DisplayMemberPath = "DeviceDispName";
                uiComboBox_Device.ItemsSource = null;

                List<object> SourceObj = new List<object>();

                // Placeholder with an empty ID, station -1 and zero signals. SelectDevice maps a
                // null ID and a station of 0 or less onto exactly these values, so an unset device
                // lands here.
                BindDeviceInfo DevInfo = new BindDeviceInfo();
                DevInfo.DeviceDispName = YeResource.GetString("UNDEFINED");
                DevInfo.DeviceID = "";
                DevInfo.StationNo = -1;
                DevInfo.InputSignalNum = 0;
                DevInfo.OutputSignalNum = 0;

                l_DeviceInfoList.Insert(0, DevInfo);

                for (int i = 0; i < l_DeviceInfoList.Count; i++)
                {
                    DevInfo = l_DeviceInfoList[i];
                    SourceObj.Add(DevInfo);
                }

                uiComboBox_Device.ItemsSource = SourceObj;

                // リフレッシュ前のデバイスIDとステーション番号を指定。
                if (SelectDevice(DeviceID, Station))
                {
                    SetSignalNo(l_nSignalNo);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // EndInit sits in finally so that a failure while filling the list does not leave
                // the combo box in initialization.
                this.uiComboBox_Device.EndInit();
            }
        }

        /// <summary>
        /// Returns null and -1 when nothing is selected; otherwise returns the selected entry's
        /// DeviceID and StationNo, which for the placeholder are its empty ID and -1.
        /// </summary>
        public void GetSelectDevice(out string out_strDeviceId, out int out_nStationNo)
        {
            out_strDeviceId = null;
            out_nStationNo = -1;

            try
            {
                if ((this.uiComboBox_Device.SelectedItem == null) &&
                    (!(this.uiComboBox_Device.SelectedItem is BindDeviceInfo)))
                {
                    return;
                }

                BindDeviceInfo l_DevInfo = (BindDeviceInfo)this.uiComboBox_Device.SelectedItem;
                out_strDeviceId = l_DevInfo.DeviceID;
                out_nStationNo = l_DevInfo.StationNo;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Selects the entry whose DeviceID and StationNo both equal the normalized arguments and
        /// returns true only on a match. Example: SelectDevice(null, 0) becomes an empty ID with
        /// station -1 and matches the placeholder. With no match, the finally block selects index
        /// 0, so a non-empty box is not left without a selection.
        /// </summary>
        public bool SelectDevice(string in_strDeviceID, int in_nStationNo)
        {
            bool IsSelectDevice = false;
            try
            {
                if (in_strDeviceID == null)
                {
                    in_strDeviceID = "";
                }

                if (in_nStationNo <= 0)
                {
                    in_nStationNo = -1;
                }

                // Clearing first means a failed search does not keep the old selection.
                this.uiComboBox_Device.SelectedIndex = -1;

                foreach (object item in this.uiComboBox_Device.Items)
                {
                    if (!(item is BindDeviceInfo))
                    {
                        continue;
                    }
                    BindDeviceInfo DevInfo = (BindDeviceInfo)item;

                    if (DevInfo.DeviceID != in_strDeviceID)
                    {
                        continue;
                    }

                    if (DevInfo.StationNo != in_nStationNo)
                    {
                        continue;
                    }

                    this.uiComboBox_Device.SelectedItem = item;
                    IsSelectDevice = true;

                    break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (this.uiComboBox_Device.SelectedIndex < 0)
                {
                    this.uiComboBox_Device.SelectedIndex = 0;
                }
            }

            return IsSelectDevice;
        }

        // デバイスの入力信号数分信号番号リストを生成

        /// <param name="in_unSignalNum">信号数。</param>
        private void InitSignalItems(uint in_unSignalNum)
        {
            try
            {
                // Suppression covers the whole rebuild, so replacing ItemsSource and selecting the
                // first number do not raise SignalNoChanged; the finally block releases it even on
                // failure.
                this.StopBindEvent = true;

                uiComboBox_SignalNo.BeginInit();

                uiComboBox_SignalNo.ItemsSource = null;

                List<object> SourceObj = new List<object>();

                // Numbers are 1-based and boxed as int, which GetSignalNo and SetSignalNo rely on.
                // Example: 3 input signals give items 1, 2 and 3 with 1 selected; 0 signals give
                // an empty, disabled box.
                for (uint j = 1; j <= in_unSignalNum; j++)
                {
                    SourceObj.Add((int)j);
                }

                uiComboBox_SignalNo.ItemsSource = SourceObj;

                if (SourceObj.Count > 0)
                {
                    // 未設定シンボルの挿入は不要。
                    uiComboBox_SignalNo.SelectedIndex = 0;
                    uiComboBox_SignalNo.IsEnabled = true;
                }
                else
                {
                    uiComboBox_SignalNo.SelectedIndex = -1;
                    uiComboBox_SignalNo.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                this.uiComboBox_SignalNo.EndInit();

                this.StopBindEvent = false;
            }
        }

        /// <summary>
        /// Returns -1 when the selection is empty or is not an int.
        /// </summary>
        private int GetSignalNo()
        {
            int l_nSignalNo = -1;

            try
            {
                if (this.uiComboBox_SignalNo.SelectedItem is int)
                {
                    l_nSignalNo = (int)this.uiComboBox_SignalNo.SelectedItem;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (l_nSignalNo);
        }

        /// <summary>
        /// Clears the selection and then selects the item equal to in_nSignalNo; a number not in
        /// the list, such as -1, leaves nothing selected.
        /// </summary>
        private void SetSignalNo(int in_nSignalNo)
        {
            try
            {
                this.uiComboBox_SignalNo.SelectedIndex = -1;

                foreach (object item in this.uiComboBox_SignalNo.Items)
                {
                    if (!(item is int))
                    {
                        continue;
                    }

                    if ((int)item == in_nSignalNo)
                    {
                        this.uiComboBox_SignalNo.SelectedItem = item;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Every device change rebuilds the signal list for the new device's input count before
        /// DeviceChanged is raised, so handlers already see the new numbers with the first one
        /// selected. A selection that is not a BindDeviceInfo, including no selection, is ignored.
        /// </summary>
        private void uiComboBox_Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!(this.uiComboBox_Device.SelectedItem is BindDeviceInfo))
                {
                    return;
                }
                BindDeviceInfo DevInfo = (BindDeviceInfo)this.uiComboBox_Device.SelectedItem;

                InitSignalItems(DevInfo.InputSignalNum);

                if ((!this.StopBindEvent) && (this.DeviceChanged != null))
                {
                    this.DeviceChanged(this);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        private void uiComboBox_SignalNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skipped during InitSignalItems, so rebuilding the list is not reported as a
                // change.
                if (this.StopBindEvent)
                {
                    return;
                }

                if (this.SignalNoChanged != null)
                {
                    this.SignalNoChanged(this);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Turns both combo boxes red when in_IsOverlap is true and restores the stored background
        /// when it is false.
        /// </summary>
        public void SetOverlapStatu(bool in_IsOverlap)
        {
            try
            {
                // The device box's background is captured once, on the first call, and is the
                // value restored to both boxes afterwards.
                if (this.ComboBox_Background == null)
                {
                    this.ComboBox_Background = this.uiComboBox_Device.Background;
                }

                if (!in_IsOverlap)
                {
                    // 初期値に戻す。
                    this.uiComboBox_Device.Background = this.ComboBox_Background;
                    this.uiComboBox_SignalNo.Background = this.ComboBox_Background;
                }
                else
                {
                    // 警告色に変更
                    this.uiComboBox_Device.Background = new SolidColorBrush(Colors.Red);
                    this.uiComboBox_SignalNo.Background = new SolidColorBrush(Colors.Red);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// Stays null until the first SetOverlapStatu call stores the original device-box
        /// background.
        /// </summary>
        private Brush ComboBox_Background = null;
    }
}
