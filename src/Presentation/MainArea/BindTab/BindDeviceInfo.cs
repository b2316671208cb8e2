/*
 * Value-type record of a device to bind to: its ID, station number, display name, and input and
 * output signal counts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MAWorks.Presentation.MainArea.BindTab
{
    /// <summary>
    /// 割付対象デバイス情報
    /// </summary>
    public struct BindDeviceInfo
    {
        public string DeviceID;
        public int StationNo;
        public string DeviceDispName { get; set; }
        public uint InputSignalNum;
        public uint OutputSignalNum;
    }
}
