using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Events;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Actors;

/// <summary>
/// Maps an operating systems currently in use  network interfaces and informations to the network interface-feature.
/// </summary>
public sealed class NetworkInterfacesFeatureMapper : ReceiveActor
{
    public const string Name = nameof(NetworkInterfacesFeatureMapper);

    private readonly ILoggingAdapter _log;
    private readonly IDittoConverter _dittoConverter;

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkInterfacesFeatureMapper"/> class.
    /// </summary>
    /// <param name="dittoConverter">Is used to convert the new network interface-information to its ditto representation.</param>
    /// <exception cref="ArgumentNullException">When <paramref name="dittoConverter"/> is <c>null</c>.</exception>
    public NetworkInterfacesFeatureMapper(IDittoConverter dittoConverter)
    {
        ArgumentNullException.ThrowIfNull(dittoConverter);
        _dittoConverter = dittoConverter;
        _log = Context.GetLogger();

        Receive<MapNetworkInterfaceFeature>(HandleRequest);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Props"/> class.
    /// </summary>
    /// <param name="dittoConverter">Is used to convert the new network interface-information to its ditto representation.</param>
    /// <returns>A new instance of the <see cref="Props"/> class.</returns>
    public static Props CreateProps(IDittoConverter dittoConverter)
    {
        return Props.Create<NetworkInterfacesFeatureMapper>(dittoConverter);
    }

    /// <summary>
    /// A throw in HandleRequest reaches this hook before the restart. The sender still gets a reply
    /// carrying the same correlation id and the error. Messages of other types get no reply.
    /// </summary>
    protected override void PreRestart(Exception cause, object message)
    {
        if (message is MapNetworkInterfaceFeature msg)
        {
            var failure = new MappedNetworkInterfaceFeature(msg.CorrelationId, cause);
            Sender.Tell(failure);
        }

        // Each worker serves exactly one request, so it is stopped here rather than restarted to
        // wait for more.
        Context.Stop(Self);

        base.PreRestart(cause, message);
    }

    private void HandleRequest(MapNetworkInterfaceFeature msg)
    {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        // Any exception from building the summary or from conversion is left uncaught, so
        // PreRestart can turn it into the error reply.
        var networkInterfaceInformation = new NetworkInterfacesSummary(msg.NetworkInterfaces);
        var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, "/features/NetworkInterfaces", networkInterfaceInformation.CreatePayload());
        var result = new MappedNetworkInterfaceFeature(msg.CorrelationId, new PayloadDetails(payload));
        Sender.Tell(result);
        // Stop only after replying, so the sender always receives a result first.
        Context.Stop(Self);
    }
}
