using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Commands;

/// <summary>
/// Command that starts the mapping of a network interface-information object to a digital twin-object.
/// </summary>
/// <param name="CorrelationId">The Id to further track the request.</param>
/// <param name="ThingId">Identifier of the digital twin.</param>
/// <param name="Command">The type of command.</param>
/// <param name="NetworkInterfaces">A collection of network interface-information to map.</param>
public record MapNetworkInterfaceFeature : MapToDitto
{
    /// <summary>
    /// Holds a private copy of the caller's entries, so the message cannot change after it is sent.
    /// </summary>
    private readonly IReadOnlyDictionary<string, NetworkInterfaceDetails> _networkInterfaces;

    /// <summary>
    /// Initializes a new instance of the <see cref="MapNetworkInterfaceFeature"/>.
    /// </summary>
    /// <param name="correlationId">Identifies the overall operation.</param>
    /// <param name="thingId">The id of the thing.</param>
    /// <param name="command">The type of the command.</param>
    /// <param name="networkInterfaces">Generic network interface required data.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="networkInterfaces"/> is <c>null</c>.</exception>
    public MapNetworkInterfaceFeature(Guid correlationId, string thingId, DittoCommand command, IEnumerable<KeyValuePair<string, NetworkInterfaceDetails>> networkInterfaces)
        : base(correlationId, thingId, command)
    {
        // Copying here means later changes to the caller's sequence do not reach this message or
        // the actor that handles it.
        _networkInterfaces = ConvertToReadOnlyDictionary(networkInterfaces);
    }

    /// <summary>
    /// Gets network interface information to map.
    /// </summary>
    public IReadOnlyDictionary<string, NetworkInterfaceDetails> NetworkInterfaces
    {
        get => _networkInterfaces;
    }

    private static IReadOnlyDictionary<string, NetworkInterfaceDetails> ConvertToReadOnlyDictionary(IEnumerable<KeyValuePair<string, NetworkInterfaceDetails>> networkInterfaces)
    {
        ArgumentNullException.ThrowIfNull(networkInterfaces);

        // An empty sequence gives an empty dictionary. A duplicate key throws ArgumentException. A
        // null key throws ArgumentNullException.
        return networkInterfaces.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
    }
}
