using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.RemoteInfo;

/// <summary>
/// Defines error codes related to the retrieval of a remote information. 
/// </summary>
public class RemoteInfoErrorCode : Enumeration
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteInfoErrorCode" /> class.
    /// </summary>
    /// <inheritdoc/>
    public RemoteInfoErrorCode() { }

    /// <summary>
    /// Only the static fields below call this, so they are the only instances that carry a value
    /// and a name; nameof keeps each name equal to its field.
    /// </summary>
    private RemoteInfoErrorCode(int value, string name) : base(value, name) { }

    /// <summary>
    /// Data not available.
    /// </summary>
    public static readonly RemoteInfoErrorCode DATA_UNAVAILABLE = new RemoteInfoErrorCode(0, nameof(DATA_UNAVAILABLE));

    /// <summary>
    /// The Cloud Connector has been stopped or stopping in progress.
    /// </summary>
    public static readonly RemoteInfoErrorCode CLOUD_CONNECTOR_DOWN = new RemoteInfoErrorCode(1, nameof(CLOUD_CONNECTOR_DOWN));

    /// <summary>
    /// Uknown
    /// </summary>
    public static readonly RemoteInfoErrorCode UNKNOWN = new RemoteInfoErrorCode(2, nameof(UNKNOWN));
}
