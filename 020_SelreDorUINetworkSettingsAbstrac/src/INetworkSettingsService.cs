namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

using System.Net.NetworkInformation;

/// <summary>
/// Provides methods to save and retrieve network settings.
/// </summary>
public interface INetworkSettingsService
{
    /// <summary>
    /// Saves the network settings for the selected network interface.
    /// </summary>
    void TrySaveSettings(
        NetworkInterface networkInterface,
        string ipAddress,
        string subnetMask,
        string defaultGateway,
        string dnsPrefered,
        string dnsAlternative,
        out IEnumerable<NetworkSettingsError> errors
    );

    /// <summary>
    /// Saves the network settings for the selected network interface as automatic settings.
    /// </summary>
    void SaveAutoSettings(NetworkInterface networkInterface);

    /// <summary>
    /// Retrieves the value indicating whether the network interface is set to automatic settings.
    /// </summary>
    bool IsAutoSettingsEnabled(NetworkInterface networkInterface);

    /// <summary>
    /// Retrieves the value indicating whether the network interface is connected to the network.
    /// </summary>
    /// <param name="networkInterfaceName">Is the name of the selected network interface.</param>
    bool IsConnected(string networkInterfaceName);

    /// <summary>
    /// Retrieves a list of available network interfaces.
    /// </summary>
    IEnumerable<NetworkInterface> GetNetworkInterfaces();

    /// <summary>
    /// Stores the network interface name to be used as the default network interface.
    /// </summary>
    /// <param name="networkInterface">Is the network interface to be stored.</param>
    void PersistSelectedNetworkInterface(NetworkInterface networkInterface);

    /// <summary>
    /// Retrieves the network interface name previously stored.
    /// </summary>
    string GetSelectedNetworkInterfaceName();

    /// <summary>
    /// Removes the network interface name previously stored.
    /// </summary>
    void RemoveSelectedNetworkInterfaceName();
}
