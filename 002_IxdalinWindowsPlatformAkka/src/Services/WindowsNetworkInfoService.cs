/*
 * Describes every network interface on the machine, keyed by adapter name. For each adapter, the
 * physical address becomes a hyphenated hex string. Its unicast addresses are reduced to one IPv4
 * string and one IPv6 string. These, together with the adapter's description, type and operational
 * status, form a NetworkInterfaceDetails.
 */
using Akka.Util.Internal;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Linq;

namespace Ixdalin.WindowsPlatform.Akka.Services;

public class WindowsNetworkInfoService : INetworkInfoService
{
    public IDictionary<string, NetworkInterfaceDetails> GetNetworkInterfacesInfo()
    {
        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

        // With no interfaces, the method returns a shared, read-only empty dictionary.
        if (!networkInterfaces.Any())
            return ImmutableDictionary<string, NetworkInterfaceDetails>.Empty;


        IDictionary<string, NetworkInterfaceDetails> networkInterfacesInfo =
            new Dictionary<string, NetworkInterfaceDetails>();

        networkInterfaces.ForEach(adapter =>
        {
            var physical = GetMacAddress(adapter.GetPhysicalAddress());

            GetIPs(adapter.GetIPProperties().UnicastAddresses, out string ip4, out string ip6);

            // Dictionary.Add throws on a repeated key, so adapter names must be distinct.
            networkInterfacesInfo.Add(adapter.Name,
                new NetworkInterfaceDetails(adapter.Name, ip6, ip4, physical, adapter.Description,
                    adapter.NetworkInterfaceType, adapter.OperationalStatus));
        });

        return networkInterfacesInfo;
    }

    private static string GetMacAddress(PhysicalAddress adr)
    {
        var bytes = adr.GetAddressBytes();
        var macAddressBuilder = new StringBuilder();

        // The bytes {0x00, 0x1A, 0x2B} become "00-1A-2B", and an empty address gives an empty
        // string.
        for (int i = 0; i < bytes.Length; i++)
        {
            macAddressBuilder.Append(bytes[i].ToString("X2"));
            // The hyphen is skipped after the last byte, so the string never ends with a
            // separator.
            if (i != bytes.Length - 1)
            {
                macAddressBuilder.Append("-");
            }
        }

        return macAddressBuilder.ToString();
    }

    private static void GetIPs(UnicastIPAddressInformationCollection addresses, out string ip4, out string ip6)
    {
        ip4 = string.Empty;
        ip6 = string.Empty;

        // When an adapter has several addresses of one family, the last one listed wins; a family
        // with no address stays as an empty string.
        foreach (UnicastIPAddressInformation info in addresses)
        {
            if (info.Address.AddressFamily.Equals(AddressFamily.InterNetwork))
            {
                ip4 = info.Address.ToString();
            }
            else if (info.Address.AddressFamily.Equals(AddressFamily.InterNetworkV6))
            {
                // Splitting on % removes an IPv6 zone index, so "fe80::1%12" becomes "fe80::1".
                ip6 = info.Address.ToString().Split("%").FirstOrDefault();
            }
        }
    }
}
