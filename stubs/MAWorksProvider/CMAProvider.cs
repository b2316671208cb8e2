// メーカーの通信ライブラリ MAWorksProvider の代替（スタンドイン）。MA100 コントローラを模擬する。
// Stands in for the maker's communication library MAWorksProvider and simulates an MA100 controller.
// ソケットは開かない。模擬MAのIPアドレスは環境変数 MAWORKS_SIM_MA_IP（既定 127.0.0.1）。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace MAWorksProvider
{
    /// <summary>
    /// MA100 との通信（メモリ上の模擬コントローラ）
    /// </summary>
    public class CMAProvider
    {
        #region 定数

        /// <summary>Mレジスタのワード数</summary>
        private const int MREG_WORDS = 65536;
        /// <summary>軸数</summary>
        private const int AXIS_NUM = 4;
        /// <summary>模擬ネットワークアダプターのMACアドレス</summary>
        private const string SIM_ADAPTER_MAC = "02-00-4D-41-31-00";

        #endregion

        #region フィールド

        /// <summary>唯一のインスタンス</summary>
        private static readonly CMAProvider _Instance = new CMAProvider();

        /// <summary>排他用</summary>
        private readonly object _Lock = new object();
        /// <summary>模擬MAのIPアドレス</summary>
        private readonly IPAddress _MAAddress = IPAddress.Parse(Environment.GetEnvironmentVariable("MAWORKS_SIM_MA_IP") ?? "127.0.0.1");
        /// <summary>Mレジスタ（リトルエンディアン、プロセス終了まで保持）</summary>
        private readonly byte[] _MRegister = new byte[MREG_WORDS * 2];
        /// <summary>アダプターごとのIP設定（実機の設定は変更しない）</summary>
        private readonly Dictionary<string, CMAP_NetworkAdapterIPInfo> _IPOverlay = new Dictionary<string, CMAP_NetworkAdapterIPInfo>();

        /// <summary>コミュニケーションプラットフォーム起動済みか</summary>
        private bool _IsPlatformStarted;
        /// <summary>通信ポートを設定したPC側IPアドレス</summary>
        private string _PortIP;
        /// <summary>接続中か</summary>
        private volatile bool _IsConnected;
        /// <summary>CPU停止中か</summary>
        private bool _IsCpuStop;

        #endregion

        #region 生成

        /// <summary>
        /// 初期値：M5500 機種名とバージョン、M6000 自局IPアドレス、M6002 サブネットマスク、
        /// M1253+100i エンコーダタイプ（全軸アブソ＝1）、それ以外は 0
        /// </summary>
        private CMAProvider()
        {
            byte[] model = Encoding.ASCII.GetBytes("JEPMC-MA100-E");
            Buffer.BlockCopy(model, 0, this._MRegister, 5500 * 2, model.Length);
            this.SetWord(5508, 1);
            for (int i = 0; i < AXIS_NUM; i++)
            {
                this.SetWord(1253 + 100 * i, 1);
            }
            this.SetLong(6000, ToHostOrder(this._MAAddress));
            this.SetLong(6002, ToHostOrder(IPAddress.Parse("255.255.255.0")));
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        public static CMAProvider GetInstance()
        {
            return _Instance;
        }

        #endregion

        #region コミュニケーションプラットフォーム・接続

        /// <summary>
        /// コミュニケーションプラットフォーム起動
        /// </summary>
        public MAPErrorCode StartUpComminucationPlatform(int in_Timeout)
        {
            lock (this._Lock)
            {
                this._IsPlatformStarted = true;
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// コミュニケーションプラットフォーム表示（起動していなければ起動する）
        /// </summary>
        public MAPErrorCode DisplayComminucationPlatform()
        {
            return this.StartUpComminucationPlatform(0);
        }

        /// <summary>
        /// 解放（切断してポートとプラットフォームを閉じる。レジスタは保持する）
        /// </summary>
        public MAPErrorCode Release()
        {
            lock (this._Lock)
            {
                this.DisConnect();
                this._PortIP = null;
                this._IsPlatformStarted = false;
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// 通信ポート設定が可能か
        /// </summary>
        public bool SetEthernetPortInfoCheck(string in_PCIP)
        {
            IPAddress ip;
            lock (this._Lock)
            {
                return this._IsPlatformStarted && IPAddress.TryParse(in_PCIP, out ip) && ip.AddressFamily == AddressFamily.InterNetwork;
            }
        }

        /// <summary>
        /// 通信ポート設定
        /// </summary>
        public MAPErrorCode SetEthernetPortInfo(string in_PCIP)
        {
            lock (this._Lock)
            {
                if (!this.SetEthernetPortInfoCheck(in_PCIP))
                {
                    return this._IsPlatformStarted ? MAPErrorCode.INVALID_PARAMETER : MAPErrorCode.NOT_STARTED;
                }
                this._PortIP = in_PCIP;
                return MAPErrorCode.OK;
            }
        }

        /// <summary>
        /// 接続（通信ポート設定後、模擬MAのIPアドレスにだけ接続できる）
        /// </summary>
        public MAPErrorCode Connect(ushort in_Timeout, ushort in_RetryTime, ushort in_RetryCount, string in_PCIP, string in_MAIP)
        {
            IPAddress ip;
            lock (this._Lock)
            {
                if (this._PortIP == null)
                {
                    return MAPErrorCode.NOT_STARTED;
                }
                if (!IPAddress.TryParse(in_MAIP, out ip) || !ip.Equals(this._MAAddress))
                {
                    return MAPErrorCode.TIMEOUT;
                }
                this._IsConnected = true;
                return MAPErrorCode.OK;
            }
        }

        /// <summary>
        /// 切断（MA側はPC接続中フラグ M6500 をクリアする）
        /// </summary>
        public MAPErrorCode DisConnect()
        {
            lock (this._Lock)
            {
                this.SetWord(6500, 0);
                this._IsConnected = false;
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// 接続中か
        /// </summary>
        public bool IsConnected()
        {
            return this._IsConnected;
        }

        /// <summary>
        /// MA探索（見つかったMAを in_List に追加する）
        /// </summary>
        public MAPErrorCode FindMA(CMAP_NetworkAdapterInfo in_Adapter, List<CMAP_FindInfo> in_List)
        {
            lock (this._Lock)
            {
                if (!this._IsPlatformStarted)
                {
                    return MAPErrorCode.NOT_STARTED;
                }
            }
            in_List.Add(new CMAP_FindInfo { Name = "MA100", IPAddress = this._MAAddress.ToString() });
            return MAPErrorCode.OK;
        }

        #endregion

        #region MA操作

        /// <summary>
        /// CPU制御（Reset/Set で停止、Reset/Reset で再開。レジスタはそのまま）
        /// </summary>
        public MAPErrorCode CpuControl(MAPCpuCtrlMode in_Mode, MAPCpuCtrlFlag in_Flag)
        {
            lock (this._Lock)
            {
                if (!this._IsConnected)
                {
                    return MAPErrorCode.NOT_CONNECTED;
                }
                this._IsCpuStop = (in_Flag == MAPCpuCtrlFlag.Set);
                return MAPErrorCode.OK;
            }
        }

        /// <summary>
        /// ロード制御（Backup：レジスタはプロセス終了まで保持されるので何もしない）
        /// </summary>
        public MAPErrorCode LoadControl(MAPLoadCtrlMode in_Mode, MAPLoadCtrlFlag in_Flag)
        {
            return this._IsConnected ? MAPErrorCode.OK : MAPErrorCode.NOT_CONNECTED;
        }

        /// <summary>
        /// 2つのバッファが異なるか
        /// </summary>
        public bool IsDiffBuffer(uint in_Size, IntPtr in_BufA, IntPtr in_BufB)
        {
            byte[] a = new byte[in_Size];
            byte[] b = new byte[in_Size];
            Marshal.Copy(in_BufA, a, 0, a.Length);
            Marshal.Copy(in_BufB, b, 0, b.Length);
            return !a.SequenceEqual(b);
        }

        #endregion

        #region レジスタアクセス

        /// <summary>
        /// レジスタリード（Mレジスタのみ。Type は見ずにワード単位でコピーする）
        /// </summary>
        public MAPErrorCode RegisterRead(ref MAP_RegRreq ref_Req, ref MAP_RegRans[] ref_Ans)
        {
            int stride = Marshal.SizeOf(typeof(MAP_RegRblk));
            lock (this._Lock)
            {
                if (!this._IsConnected)
                {
                    return MAPErrorCode.NOT_CONNECTED;
                }
                for (int i = 0; i < ref_Req.BlockCnt; i++)
                {
                    MAP_RegRblk blk = (MAP_RegRblk)Marshal.PtrToStructure(IntPtr.Add(ref_Req.pRegPrm, i * stride), typeof(MAP_RegRblk));
                    if ((ulong)blk.Address + blk.Number > MREG_WORDS)
                    {
                        ref_Req.ErrorInf = (uint)(i + 1);
                        return MAPErrorCode.INVALID_ADDRESS;
                    }
                    Marshal.Copy(this._MRegister, (int)blk.Address * 2, ref_Ans[i].pBuffer, (int)Math.Min(2u * blk.Number, ref_Ans[i].Size));
                }
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// レジスタライト（Mレジスタのみ。Type は見ずにワード単位でコピーする）
        /// </summary>
        public MAPErrorCode RegisterWrite(ref MAP_RegWreq ref_Req, ref MAP_RegWans[] ref_Ans)
        {
            int stride = Marshal.SizeOf(typeof(MAP_RegWblk));
            lock (this._Lock)
            {
                if (!this._IsConnected)
                {
                    return MAPErrorCode.NOT_CONNECTED;
                }
                for (int i = 0; i < ref_Req.BlockCnt; i++)
                {
                    MAP_RegWblk blk = (MAP_RegWblk)Marshal.PtrToStructure(IntPtr.Add(ref_Req.pRegPrm, i * stride), typeof(MAP_RegWblk));
                    if ((ulong)blk.Address + blk.Number > MREG_WORDS)
                    {
                        ref_Req.ErrorInf = (uint)(i + 1);
                        return MAPErrorCode.INVALID_ADDRESS;
                    }
                    Marshal.Copy(blk.pBuffer, this._MRegister, (int)blk.Address * 2, blk.Number * 2);
                }
                this.ReflectServoOn();
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// 運転中は軸ごとのサーボON要求（M4201+8i bit0）または全軸サーボON要求（M4001 bit3）を
        /// 軸状態（M1200+100i bit0）に反映する
        /// </summary>
        private void ReflectServoOn()
        {
            if (this._IsCpuStop)
            {
                return;
            }
            int allAxis = (this._MRegister[4001 * 2] >> 3) & 1;
            for (int i = 0; i < AXIS_NUM; i++)
            {
                int request = (4201 + 8 * i) * 2;
                int status = (1200 + 100 * i) * 2;
                this._MRegister[status] = (byte)((this._MRegister[status] & ~1) | (this._MRegister[request] & 1) | allAxis);
            }
        }

        /// <summary>
        /// 1ワード設定
        /// </summary>
        private void SetWord(int in_Address, ushort in_Value)
        {
            this._MRegister[in_Address * 2] = (byte)in_Value;
            this._MRegister[in_Address * 2 + 1] = (byte)(in_Value >> 8);
        }

        /// <summary>
        /// ロングワード設定（下位ワードが先）
        /// </summary>
        private void SetLong(int in_Address, uint in_Value)
        {
            this.SetWord(in_Address, (ushort)in_Value);
            this.SetWord(in_Address + 1, (ushort)(in_Value >> 16));
        }

        /// <summary>
        /// IPv4アドレスをホストバイトオーダーの uint に（192.168.1.1 → 0xC0A80101）
        /// </summary>
        private static uint ToHostOrder(IPAddress in_Address)
        {
            return BitConverter.ToUInt32(in_Address.GetAddressBytes().Reverse().ToArray(), 0);
        }

        #endregion

        #region ネットワークアダプター

        /// <summary>
        /// ネットワークアダプター一覧（このPCのアダプター（ループバック以外）と模擬アダプター）
        /// </summary>
        public MAPErrorCode GetNetWorkAdapterList(ref List<CMAP_NetworkAdapterInfo> ref_List)
        {
            lock (this._Lock)
            {
                ref_List = this.GetAdapters(true);
            }
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// MACアドレスでネットワークアダプターを取得
        /// </summary>
        public MAPErrorCode GetNetWorkAdapterByMacAddress(string in_MacAddress, ref CMAP_NetworkAdapterInfo ref_Info)
        {
            CMAP_NetworkAdapterInfo found;
            lock (this._Lock)
            {
                found = this.GetAdapters(true).Find(a => a.MacAddress == in_MacAddress);
            }
            if (found == null)
            {
                return MAPErrorCode.NOT_FOUND;
            }
            ref_Info = found;
            return MAPErrorCode.OK;
        }

        /// <summary>
        /// ネットワークアダプターのIP設定（上書き設定として保持する。変更したら ref_IsDone が true）
        /// </summary>
        public MAPErrorCode SetNetworkAdapterIP(CMAP_NetworkAdapterInfo in_Info, ref bool ref_IsDone)
        {
            lock (this._Lock)
            {
                CMAP_NetworkAdapterInfo current = this.GetAdapters(true).Find(a => a.MacAddress == in_Info.MacAddress);
                if (current == null)
                {
                    return MAPErrorCode.NOT_FOUND;
                }
                ref_IsDone = (current.IPInfo != in_Info.IPInfo);

                // PC本来の設定に戻す場合は上書き設定を消す
                if (this.GetAdapters(false).Find(a => a.MacAddress == in_Info.MacAddress).IPInfo == in_Info.IPInfo)
                {
                    this._IPOverlay.Remove(in_Info.MacAddress);
                }
                else
                {
                    this._IPOverlay[in_Info.MacAddress] = in_Info.IPInfo.Copy();
                }
                return MAPErrorCode.OK;
            }
        }

        /// <summary>
        /// 変更したIP設定を戻す
        /// </summary>
        public MAPErrorCode RestoreChangeIP(CMAP_NetworkAdapterInfo in_Info)
        {
            bool isDone = false;
            return this.SetNetworkAdapterIP(in_Info, ref isDone);
        }

        /// <summary>
        /// アダプター一覧を作る
        /// </summary>
        /// <param name="in_IsOverlay">上書き設定を反映するか</param>
        private List<CMAP_NetworkAdapterInfo> GetAdapters(bool in_IsOverlay)
        {
            List<CMAP_NetworkAdapterInfo> ret = new List<CMAP_NetworkAdapterInfo>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || mac.Length == 0)
                {
                    continue;
                }
                IPInterfaceProperties prop = nic.GetIPProperties();
                UnicastIPAddressInformation addr = prop.UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
                GatewayIPAddressInformation gw = prop.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                CMAP_NetworkAdapterInfo info = new CMAP_NetworkAdapterInfo { MacAddress = BitConverter.ToString(mac), FriendlyName = nic.Name, Description = nic.Description };
                // DHCP の有無は Windows でしか取得できない
                info.IPInfo.IsDHCP = Environment.OSVersion.Platform == PlatformID.Win32NT
                    && nic.Supports(NetworkInterfaceComponent.IPv4) && prop.GetIPv4Properties().IsDhcpEnabled;
                info.IPInfo.IPAddress = (addr != null) ? addr.Address.ToString() : "";
                info.IPInfo.SubnetMask = (addr != null) ? addr.IPv4Mask.ToString() : "";
                info.IPInfo.DefaultGateway = (gw != null) ? gw.Address.ToString() : "";
                ret.Add(info);
            }

            CMAP_NetworkAdapterInfo sim = new CMAP_NetworkAdapterInfo { MacAddress = SIM_ADAPTER_MAC, FriendlyName = "MA100 シミュレーター", Description = "模擬ネットワークアダプター（MAWorksProvider の代替）" };
            sim.IPInfo.IPAddress = "192.168.1.101";
            sim.IPInfo.SubnetMask = "255.255.255.0";
            sim.IPInfo.DefaultGateway = "";
            ret.Add(sim);

            CMAP_NetworkAdapterIPInfo overlay;
            foreach (CMAP_NetworkAdapterInfo info in ret)
            {
                if (in_IsOverlay && this._IPOverlay.TryGetValue(info.MacAddress, out overlay))
                {
                    info.IPInfo = overlay.Copy();
                }
            }
            return ret;
        }

        #endregion
    }
}
