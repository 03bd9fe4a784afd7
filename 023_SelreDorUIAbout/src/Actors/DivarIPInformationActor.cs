/*
 * Collects the device's hardware identity once and serves it on request. The actor sends a mapping
 * request to the hardware mapper from its constructor and waits in the NotMapped state. When a
 * successful reply arrives, it converts the reply to a DivarIPDetailsObtainedEvent, publishes it
 * on the component bus, switches to Mapped and replays the queries it stashed. From then on it
 * answers each GetDivarIPDetailsQuery with the cached event.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.SelreDor.SDK.Features.Hardware.Actors;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.Actors;

/// <summary>
/// Message with no payload, so every sender can share one instance, which is created on first
/// access through the ??= below.
/// </summary>
public sealed record GetDivarIPDetailsQuery
{
    private static GetDivarIPDetailsQuery? _instance;

    private GetDivarIPDetailsQuery()
    { }

    public static GetDivarIPDetailsQuery Instance
    {
        get
        {
            return _instance ??= new();
        }
    }
}

public sealed record DivarIPDetailsObtainedEvent(string HostName, string FamilyName, string CTN, string SerialNumber, string ChassisType, string SKU) : IMessage
{
    /// <summary>
    /// Reads only the Ok branch of the outcome, so callers convert only after checking that IsError
    /// is not true, as Handle does.
    /// </summary>
    public static explicit operator DivarIPDetailsObtainedEvent(MappedDeviceHardware msg)
    {
        return new DivarIPDetailsObtainedEvent(
            msg.Outcome.Ok.HostName,
            msg.Outcome.Ok.FamilyName,
            msg.Outcome.Ok.CTN,
            msg.Outcome.Ok.SerialNumber,
            msg.Outcome.Ok.ChassisType,
            msg.Outcome.Ok.SystemSKU);
    }
}

internal sealed class DivarIPInformationActor : ReceiveActor, IWithStash
{
    private readonly IActorRef _deviceHardwareMapper;
    private readonly IComponentBus _bus;

    /// <summary>
    /// The same request object, with the same Guid and 20-second TimeSpan, is sent on start and on
    /// every retry.
    /// </summary>
    private readonly MapDeviceHardware _mapMessage = new(
        Guid.NewGuid(),
        TimeSpan.FromSeconds(20));

    private DivarIPDetailsObtainedEvent _dipDetails;

    public IStash Stash { get; set; }

    public DivarIPInformationActor(
        IRequiredActor<DeviceHardwareMapper> deviceHardwareMapper,
        IComponentBus bus)
    {
        // The actor starts in NotMapped, so queries that arrive before the mapping succeeds fall
        // through to Unhandled and are stashed.
        Become(NotMapped);
        _bus = bus;
        _deviceHardwareMapper = deviceHardwareMapper.ActorRef;
        _deviceHardwareMapper.Tell(_mapMessage);
    }

    protected override void Unhandled(object message)
    {
        Stash.Stash();
    }

    public static IActorRef Start(
        ActorSystem actorSystem,
        IActorRegistry registry)
    {
        var dipInformationActor = actorSystem.ActorOf(DependencyResolver.For(actorSystem).Props<DivarIPInformationActor>());

        // Registered under the interface key so that other code can resolve this actor through the
        // registry.
        registry.Register<IDivarIPInformationActor>(dipInformationActor);

        return dipInformationActor;
    }

    private void NotMapped()
    {
        Receive<MappedDeviceHardware>(Handle);
    }

    private void Mapped()
    {
        Receive<GetDivarIPDetailsQuery>(Handle);
    }

    private void Handle(MappedDeviceHardware msg)
    {
        // On failure the same request is sent again, and the actor stays in NotMapped with its
        // stash kept.
        if (msg.Outcome.IsError is true)
        {
            _deviceHardwareMapper.Tell(_mapMessage);
            return;
        }

        _dipDetails = (DivarIPDetailsObtainedEvent)msg;

        _bus.Publish(_dipDetails);

        Become(Mapped);
        // Unstashing after Become replays the waiting queries against the Mapped handlers, so each
        // one gets the details that were just stored.
        Stash.UnstashAll();
    }

    private void Handle(GetDivarIPDetailsQuery e)
    {
        Sender.Tell(_dipDetails);
    }
}
