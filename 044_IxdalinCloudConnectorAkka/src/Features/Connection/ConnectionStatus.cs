using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.Connection;

/// <summary>
/// Fixed set of four statuses with values 0 to 3; only ONLINE carries Success true.
/// </summary>
public class ConnectionStatus : EnumerationWithDescription
{
    public static readonly ConnectionStatus UNKNOWN =
        new(0, "UNKNOWN", false, "Current status of Cloud Connector was not recognized.");

    public static readonly ConnectionStatus CLOUD_CONNECTOR_DOWN = new(1, "CLOUD_CONNECTOR_DOWN", false,
        "Cloud Connector is not available");

    public static readonly ConnectionStatus OFFLINE =
        new(2, "OFFLINE", false, "Cloud Connector is not connected with Remote Portal.");

    public static readonly ConnectionStatus ONLINE =
        new(3, "ONLINE", true, "Cloud Connector is connected with Remote Portal.");

    public ConnectionStatus() { }

    private ConnectionStatus(int value, string name, bool success, string description) : base(value, name,
        description)
    {
        // The boolean is stored as given.
        Success = success.ThrowIfNull();
    }

    public bool Success { get; }
}
