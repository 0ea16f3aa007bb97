// Stand-in for the maker's GarveVik.Base.MsWin.Winsysuse: this machine's IP address, MAC address and name.
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace GarveVik.Base.MsWin
{
    public static class Winsysuse
    {
        public static string LocalIP()
        {
            IPAddress address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .OrderBy(a => IPAddress.IsLoopback(a))
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? IPAddress.Loopback.ToString() : address.ToString();
        }

        public static string LocalMAC()
        {
            PhysicalAddress mac = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress())
                .FirstOrDefault(a => a.GetAddressBytes().Length > 0);
            return mac == null ? string.Empty : string.Join("-", mac.GetAddressBytes().Select(b => b.ToString("X2")));
        }

        public static string LocalName()
        {
            return Dns.GetHostName();
        }
    }
}
