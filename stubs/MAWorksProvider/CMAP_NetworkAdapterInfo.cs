// メーカーの通信ライブラリ MAWorksProvider の代替（スタンドイン）。MA100 コントローラを模擬する。
// Stands in for the maker's communication library MAWorksProvider and simulates an MA100 controller.
using System;
using System.Net.Sockets;

namespace MAWorksProvider
{
    /// <summary>MA探索で見つかったコントローラの情報</summary>
    public class CMAP_FindInfo
    {
        /// <summary>コントローラ名</summary>
        public string Name;
        /// <summary>IPアドレス</summary>
        public string IPAddress;
        /// <summary>ポート番号</summary>
        public ushort PortNo;
    }

    /// <summary>ネットワークアダプターのIP設定（値で比較する）</summary>
    public class CMAP_NetworkAdapterIPInfo
    {
        #region プロパティ

        /// <summary>DHCPか</summary>
        public bool IsDHCP { get; set; }
        /// <summary>IPアドレス</summary>
        public string IPAddress { get; set; }
        /// <summary>サブネットマスク</summary>
        public string SubnetMask { get; set; }
        /// <summary>デフォルトゲートウェイ</summary>
        public string DefaultGateway { get; set; }

        /// <summary>有効なIPv4アドレス（0.0.0.0 以外）とサブネットマスクを持つか</summary>
        public bool IsValid
        {
            get
            {
                System.Net.IPAddress ip;
                System.Net.IPAddress mask;
                return System.Net.IPAddress.TryParse(this.IPAddress, out ip)
                    && ip.AddressFamily == AddressFamily.InterNetwork
                    && !ip.Equals(System.Net.IPAddress.Any)
                    && System.Net.IPAddress.TryParse(this.SubnetMask, out mask);
            }
        }

        #endregion

        #region 比較・複製

        /// <summary>複製</summary>
        internal CMAP_NetworkAdapterIPInfo Copy()
        {
            return (CMAP_NetworkAdapterIPInfo)this.MemberwiseClone();
        }

        /// <summary>値が等しいか</summary>
        public override bool Equals(object in_Obj)
        {
            CMAP_NetworkAdapterIPInfo other = in_Obj as CMAP_NetworkAdapterIPInfo;
            return (object)other != null
                && this.IsDHCP == other.IsDHCP
                && this.IPAddress == other.IPAddress
                && this.SubnetMask == other.SubnetMask
                && this.DefaultGateway == other.DefaultGateway;
        }

        /// <summary>値から求めたハッシュ値</summary>
        public override int GetHashCode()
        {
            return this.IsDHCP.GetHashCode()
                ^ (this.IPAddress ?? "").GetHashCode()
                ^ (this.SubnetMask ?? "").GetHashCode() * 3
                ^ (this.DefaultGateway ?? "").GetHashCode() * 7;
        }

        /// <summary>値が等しいか</summary>
        public static bool operator ==(CMAP_NetworkAdapterIPInfo in_A, CMAP_NetworkAdapterIPInfo in_B)
        {
            return object.Equals(in_A, in_B);
        }

        /// <summary>値が異なるか</summary>
        public static bool operator !=(CMAP_NetworkAdapterIPInfo in_A, CMAP_NetworkAdapterIPInfo in_B)
        {
            return !object.Equals(in_A, in_B);
        }

        #endregion
    }

    /// <summary>ネットワークアダプターの情報</summary>
    public class CMAP_NetworkAdapterInfo : IComparable<CMAP_NetworkAdapterInfo>
    {
        #region プロパティ

        /// <summary>MACアドレス（例 02-00-4D-41-31-00）</summary>
        public string MacAddress { get; set; }
        /// <summary>IP設定</summary>
        public CMAP_NetworkAdapterIPInfo IPInfo { get; set; } = new CMAP_NetworkAdapterIPInfo();
        /// <summary>接続名</summary>
        public string FriendlyName { get; set; }
        /// <summary>アダプターの説明</summary>
        public string Description { get; set; }

        #endregion

        #region メソッド

        /// <summary>複製（IP設定も複製する）</summary>
        public CMAP_NetworkAdapterInfo Clone()
        {
            CMAP_NetworkAdapterInfo ret = (CMAP_NetworkAdapterInfo)this.MemberwiseClone();
            if (this.IPInfo != null)
            {
                ret.IPInfo = this.IPInfo.Copy();
            }
            return ret;
        }

        /// <summary>並べ替え用の比較（接続名、MACアドレスの順）</summary>
        public int CompareTo(CMAP_NetworkAdapterInfo in_Other)
        {
            if ((object)in_Other == null)
            {
                return 1;
            }
            int ret = string.CompareOrdinal(this.FriendlyName, in_Other.FriendlyName);
            return (ret != 0) ? ret : string.CompareOrdinal(this.MacAddress, in_Other.MacAddress);
        }

        #endregion
    }
}
