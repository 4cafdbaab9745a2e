/*
 * Lists the local machine's unicast addresses, each with its adapter description and IPv4 mask, as
 * network settings. Every interface is scanned, and each address is kept only if it passes the
 * filters below. The result is a fully built list that is empty when nothing qualifies.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using Keyence.LJNavigator.Model;

namespace Keyence.LJNavigator.View
{
    /// <summary>
    /// class LocalNetworkSearcher
    /// </summary>
    public static class LocalNetworkSearcher
    {
        /// <summary>
        /// ネットワーク情報クラスの全ての IP アドレス設定を取得する。
        /// </summary>
        /// <returns>ネットワークの設定情報リスト。</returns>
        public static IEnumerable<LocalNetworkSettings> GetAllLocalNetworkSettings()
        {

            var list = new List<LocalNetworkSettings>();

            //ローカルコンピュータのネットワーク インターフェイスを参照。
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                var name = adapter.Description;
                var ipproperty = adapter.GetIPProperties();

                foreach (var ipaddressinfo in ipproperty.UnicastAddresses)
                {
                    var ipaddress = ipaddressinfo.Address;
                    var subnetmask = ipaddressinfo.IPv4Mask;


                    // IPv6 link-local, multicast and site-local addresses are dropped; other
                    // addresses, including IPv4 ones, pass this test.
                    var ipaddressFlag = !ipaddress.IsIPv6LinkLocal && !ipaddress.IsIPv6Multicast && !ipaddress.IsIPv6SiteLocal;
                    var subnetmaskFlag = subnetmask != null && !subnetmask.Equals(IPAddress.Any);
                    var loopbackFlag = ipaddress.Equals(IPAddress.Loopback);

                    if (ipaddressFlag && subnetmaskFlag && !loopbackFlag)
                    {
                        list.Add(new LocalNetworkSettings(name, ipaddress, subnetmask));
                    }

                }
            }

            return list;
        }
    }
}
