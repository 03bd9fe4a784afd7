namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

using System.Net.Http;

/// <summary>
/// Options for network settings.
/// </summary>
public sealed record NetworkSettingsOptions
{
    /// <summary>
    /// The name of the section in the configuration file.
    /// </summary>
    public const string NAME = "NetworkSettings";

    /// <summary>
    /// Gets or sets the default network adapter to use for network operations.
    /// </summary>
    public string? DefaultNetworkAdapter { get; set; }

    /// <summary>
    /// Gets or sets the polling interval for scanning network adapters.
    /// </summary>
    public TimeSpan DefaultNetworkAdaptersScanPolling { get; set; } = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Gets or sets the polling interval for scanning the network status.
    /// </summary>
    public TimeSpan DefaultNetworkStatusScanPolling { get; set; } = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Gets or sets the default URL to scan for internet connectivity.
    /// </summary>
    public string DefaultInternetScanUrl { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the default HTTP method to use when scanning for internet connectivity.
    /// </summary>
    public string DefaultInternetScanHttpMethod { get; set; } = HttpMethod.Get.Method;
}
