namespace Ixdalin.CloudConnector.Akka.Http.Configurations;

/// <summary>
/// Bound from the "CloudConnectorHttp" section. Url must be absolute, because endpoints are
/// resolved relative to it.
/// </summary>
public class CloudConnectorHttpOptions
{
    public static string Options = "CloudConnectorHttp";

    /// <summary>
    /// The url of the Cloud Connector Http server
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// Timespan to implement delay on http requests
    /// </summary>
    public TimeSpan Delay { get; set; }

    /// <summary>
    /// Callback URL of the certificate callback
    /// </summary>
    public string CertificateCallbackUrl { get; set; }

    /// <summary>
    /// Callback URL of the provisioning callback
    /// </summary>
    public string ProvisioningCallbackUrl { get; set; }
}
