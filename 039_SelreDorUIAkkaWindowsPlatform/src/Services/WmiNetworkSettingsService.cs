/*
 * Reads and changes the IPv4 settings of network adapters through WMI
 * Win32_NetworkAdapterConfiguration objects. Adapters are matched to .NET NetworkInterface
 * instances by their Id. TrySaveSettings applies the address, gateway and DNS in sequence and
 * collects one error per failed step instead of stopping at the first failure. Before that, it
 * pings a new address to detect a conflict. The selected adapter name is stored in, read from and
 * deleted from a registry value. The adapter list is limited to interfaces that the operation
 * system mapper reports.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;
using SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

[ExcludeFromCodeCoverage(Justification = "Implementation detail of a platform service. It should be tested by Platform tests.")]
[SupportedOSPlatform("windows")]
internal sealed class WmiNetworkSettingsService : INetworkSettingsService
{
    private readonly ILogger<WmiNetworkSettingsService> _logger;
    private readonly IOperationSystemMapper _operationSystemMapper;

    /// <summary>
    /// Created once in the constructor and reused, each time with a new searcher, on every adapter
    /// lookup.
    /// </summary>
    private readonly SelectQuery _query;

    private const string CHANGE_IP_METHOD_NAME = "EnableStatic";
    private const string CHANGE_GATEWAY_METHOD_NAME = "SetGateways";
    private const string CHANGE_DNS_METHOD_NAME = "SetDNSServerSearchOrder";

    /// <summary>
    /// When SetDNSServerSearchOrder fails with this code, the DNS entries are checked by name
    /// resolution instead of being reported directly.
    /// </summary>
    private const int INVALID_IP_STATUS_CODE = 70;

    public WmiNetworkSettingsService(
        ILogger<WmiNetworkSettingsService> logger,
        IOperationSystemMapper operationSystemMapper)
    {
        _logger = logger;
        _operationSystemMapper = operationSystemMapper;
        _query = new SelectQuery("SELECT * FROM Win32_NetworkAdapterConfiguration");
    }

    public bool IsAutoSettingsEnabled(NetworkInterface networkInterface)
    {
        var wmiAdapter = GetNetworkInterfaceManagementObject(networkInterface);

        if (wmiAdapter is null)
        {
            return false;
        }

        return (bool)wmiAdapter["DHCPEnabled"];
    }

    public void SaveAutoSettings(NetworkInterface networkInterface)
    {
        var wmiAdapter = GetNetworkInterfaceManagementObject(networkInterface);

        if (wmiAdapter is null)
        {
            return;
        }

        // EnableDHCP switches the address to DHCP. Calling SetDNSServerSearchOrder with no
        // arguments clears the static DNS servers. The return codes of both calls are discarded.
        _ = wmiAdapter.InvokeMethod("EnableDHCP", null);
        _ = wmiAdapter.InvokeMethod(CHANGE_DNS_METHOD_NAME, null);
    }

    public void TrySaveSettings(
        NetworkInterface networkInterface,
        string ipAddress,
        string subnetMask,
        string defaultGateway,
        string dnsPrefered,
        string dnsAlternative,
        out IEnumerable<NetworkSettingsError> errors)
    {
        // Starts empty. Each later failing step adds an error to it, or replaces it.
        errors = Array.Empty<NetworkSettingsError>();
        long statusCode;

        var wmiNetInterface = GetNetworkInterfaceManagementObject(networkInterface);

        if (wmiNetInterface is null)
        {
            _logger.LogError("The network interface {adapter} was not found", networkInterface.Name);

            errors = new[] { NetworkSettingsError.UNKNOWN(-1) };
            return;
        }

        // Uses the first IPv4 unicast address as the current address for the conflict check.
        var currentNetAddress = networkInterface
            .GetIPProperties()?
            .UnicastAddresses
            .FirstOrDefault(x => AddressFamily.InterNetwork.Equals(x.Address.AddressFamily));

        if (currentNetAddress is not null)
        {
            string currentIpAddress = currentNetAddress.Address.ToString();

            // The ping runs only when a new address is given and differs from the current one, so
            // re-saving the same address skips it.
            if (!string.IsNullOrWhiteSpace(currentIpAddress)
                && !string.IsNullOrWhiteSpace(ipAddress)
                && !ipAddress.Equals(currentIpAddress))
            {
                try
                {
                    Ping ping = new Ping();
                    // A reply within 1000 ms means another host answers at that address, so the
                    // save stops before any change is made. Exceptions from the ping are swallowed
                    // and the save continues.
                    PingReply reply = ping.Send(ipAddress, 1000);
                    if (IPStatus.Success.Equals(reply.Status))
                    {
                        errors = new[] { NetworkSettingsError.IP_ADDRESS_IN_USE };
                        return;
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        // EnableStatic takes two string arrays, one for addresses and one for masks. A null value
        // is sent as an empty string.
        var arguments = new[] { new[] { ipAddress ?? string.Empty }, new[] { subnetMask ?? string.Empty } };

        // Assigning here replaces errors, which is still empty at this point.
        if (!TryInvoke(wmiNetInterface, CHANGE_IP_METHOD_NAME, arguments, out statusCode))
        {
            errors = new[] { GetNetworkSettingsError(statusCode) };
        }

        // The gateway and DNS steps run even after the IP step fails, so one call can return
        // several errors.
        if (!TrySetGateway(wmiNetInterface, defaultGateway, out statusCode))
        {
            var errorList = new List<NetworkSettingsError>();
            errorList.AddRange(errors);
            errorList.Add(GetNetworkSettingsError(statusCode));

            errors = errorList;
        }

        // For DNS, code 70 is not mapped to INVALID_IP_ADDRESS. Each non-empty DNS entry is
        // resolved with Dns.GetHostEntry, and only the entries that fail to resolve are reported.
        // If both resolve, no DNS error is added.
        if (!TrySetDns(wmiNetInterface, dnsPrefered, dnsAlternative, out statusCode))
        {
            if (INVALID_IP_STATUS_CODE != statusCode)
            {
                var errorList = new List<NetworkSettingsError>();
                errorList.AddRange(errors);
                errorList.Add(GetNetworkSettingsError(statusCode));

                errors = errorList;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(dnsPrefered))
                {
                    try
                    {
                        _ = Dns.GetHostEntry(dnsPrefered);
                    }
                    catch
                    {
                        var errorList = new List<NetworkSettingsError>();
                        errorList.AddRange(errors);
                        errorList.Add(NetworkSettingsError.INVALID_DNS_PREFERED);

                        errors = errorList;
                    }
                }

                if (!string.IsNullOrWhiteSpace(dnsAlternative))
                {
                    try
                    {
                        _ = Dns.GetHostEntry(dnsAlternative);
                    }
                    catch
                    {
                        var errorList = new List<NetworkSettingsError>();
                        errorList.AddRange(errors);
                        errorList.Add(NetworkSettingsError.INVALID_DNS_ALTERNATE);

                        errors = errorList;
                    }
                }
            }
        }
    }

    public IEnumerable<NetworkInterface> GetNetworkInterfaces()
    {
        // The mapper reports the known interfaces in infos.Ok, keyed by name. A failed lookup
        // returns an empty sequence.
        var result = _operationSystemMapper.TryGetNetworkInterfacesInfo(Guid.NewGuid(), out var infos);
        if (result)
        {
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Where(x => infos.Ok.ContainsKey(x.Name));
        }

        return Array.Empty<NetworkInterface>();
    }

    public bool IsConnected(string networkInterfaceName)
    {
        if (string.IsNullOrWhiteSpace(networkInterfaceName))
        {
            return false;
        }

        var networkInterface = NetworkInterface
            .GetAllNetworkInterfaces()
            .FirstOrDefault(x => networkInterfaceName.Equals(x.Name));

        // A missing interface has a null status, which does not equal Up, so the method returns
        // false.
        if (networkInterface?.OperationalStatus == OperationalStatus.Up)
        {
            return true;
        }

        return false;
    }

    private ManagementObject? GetNetworkInterfaceManagementObject(NetworkInterface networkInterface)
    {
        using var searcher = new ManagementObjectSearcher(_query);
        // Compares SettingId with NetworkInterface.Id, ignoring case. Returns null when no adapter
        // matches.
        return searcher.Get().Cast<ManagementObject>().SingleOrDefault(x => networkInterface.Id.Equals(x["SettingId"].ToString(), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Maps WMI return codes to errors. For example, 0x42 gives INVALID_SUBNET_MASK, and an
    /// unlisted code such as 5 gives UNKNOWN(5).
    /// </summary>
    private static NetworkSettingsError GetNetworkSettingsError(long errorCode) => errorCode switch
    {
        0x42 => NetworkSettingsError.INVALID_SUBNET_MASK,
        INVALID_IP_STATUS_CODE => NetworkSettingsError.INVALID_IP_ADDRESS,
        0x47 => NetworkSettingsError.INVALID_GATEWAY,
        0x80071392 => NetworkSettingsError.IP_ADDRESS_IN_USE,
        _ => NetworkSettingsError.UNKNOWN(errorCode),
    };

    /// <summary>
    /// A null interface writes an empty string rather than deleting the value.
    /// </summary>
    public void PersistSelectedNetworkInterface(NetworkInterface? networkInterface)
        => Registry.SetValue(Resource.SELREDOR_REGISTRY_PATH, Resource.SELECT_NETWORK_INTERFACE_VALUE_NAME, networkInterface?.Name ?? string.Empty, RegistryValueKind.String);

    public string? GetSelectedNetworkInterfaceName()
        => Registry.GetValue(Resource.SELREDOR_REGISTRY_PATH, Resource.SELECT_NETWORK_INTERFACE_VALUE_NAME, null)?.ToString();

    public void RemoveSelectedNetworkInterfaceName()
    {
        using RegistryKey? baseKey = Registry.LocalMachine.OpenSubKey(Resource.SELREDOR_REGISTRY_PATH.Replace(Registry.LocalMachine.Name + "\\", string.Empty), true);

        if (baseKey is null)
        {
            return;
        }

        // false means a missing value is ignored instead of throwing.
        baseKey.DeleteValue(Resource.SELECT_NETWORK_INTERFACE_VALUE_NAME, false);
    }


    private bool TrySetGateway(ManagementObject config, string defaultGateway, out long statusCode)
    {
        object[] arguments;
        if (string.IsNullOrWhiteSpace(defaultGateway))
        {
            // Two empty arrays clear every gateway. Otherwise one gateway is set with metric "1".
            arguments = new[] { Array.Empty<string>(), Array.Empty<string>() };
        }
        else
        {
            arguments = new[] { new[] { defaultGateway }, new[] { "1" } };
        }

        return TryInvoke(config, CHANGE_GATEWAY_METHOD_NAME, arguments, out statusCode);
    }


    private bool TrySetDns(ManagementObject config, string dnsPrefered, string dnsAlternative, out long statusCode)
    {
        // The preferred server is added before the alternative. Both empty gives an empty list,
        // which clears the DNS servers.
        IList<object> dnsServers = new List<object>();

        if (!string.IsNullOrWhiteSpace(dnsPrefered))
        {
            dnsServers.Add(dnsPrefered);
        }

        if (!string.IsNullOrWhiteSpace(dnsAlternative))
        {
            dnsServers.Add(dnsAlternative);
        }

        // SetDNSServerSearchOrder has one parameter, so the server array is wrapped in an outer
        // array.
        return TryInvoke(config, CHANGE_DNS_METHOD_NAME, new[] { dnsServers.ToArray() }, out statusCode);
    }

    private bool TryInvoke(ManagementObject config, string methodName, object[] parameters, out long returnCode)
    {
        var returnStatus = config.InvokeMethod(methodName, parameters);

        if (long.TryParse(returnStatus?.ToString(), out returnCode))
        {
            // Codes 0 and 1 count as success, where 1 means a restart is needed. A null or
            // non-numeric result also counts as success, with returnCode set to 0 by TryParse.
            if (returnCode > 1)
            {
                _logger.LogError("Error applying {config} configuration. Error code: {code}", methodName, returnCode);

                return false;
            }
        }

        return true;
    }
}
