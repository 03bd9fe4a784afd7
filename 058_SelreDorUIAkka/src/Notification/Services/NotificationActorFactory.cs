/*
 * Turns a notification actor's class name into a running actor that is wired to the matching
 * SignalR hub helper. The three helpers are supplied once through the constructor and handed to
 * each new actor's props. Both CreateActor overloads end in the string switch, and the context
 * overload only reads the context's actor system. Each successful call spawns a new top-level
 * actor under the system's user guardian. Because ActorOf gets no name, Akka assigns one, so
 * repeated calls never clash on names.
 */
using Akka.Actor;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Notification.Actors;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.SignalR.Hardware;
using SelreDor.UI.SignalR.Utils;

namespace SelreDor.UI.Akka.Notification.Services
{
  public class NotificationActorFactory : INotificationActorFactory
  {
    private readonly HubHelper _hubHelper;
    private readonly HardwareHubHelper _hardwareHubHelper;
    private readonly CloudConnectorHubHelper _cloudConnectorHubHelper;

    public NotificationActorFactory(HubHelper hubHelper, CloudConnectorHubHelper cloudConnectorHubHelper, HardwareHubHelper hardwareHubHelper)
    {
      // Each helper passes through ThrowIfNull before it is stored, so a missing dependency shows
      // up when the factory is built, not when an actor is first created.
      _hubHelper = hubHelper.ThrowIfNull(nameof(hubHelper));
      _cloudConnectorHubHelper = cloudConnectorHubHelper.ThrowIfNull(nameof(cloudConnectorHubHelper));
      _hardwareHubHelper = hardwareHubHelper.ThrowIfNull(nameof(hardwareHubHelper));
    }

    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
      // The calling actor's context only supplies its system, so the new actor is a top-level
      // sibling rather than a child, and its lifetime is not tied to the caller's.
      return CreateActor(actorName, context.System);
    }

    public IActorRef CreateActor(string actorName, ActorSystem system)
    {
      // The actor names are matched against the nameof of each actor type, so renaming a class
      // changes the string callers must send.
      switch (actorName)
      {
        case nameof(NotifyActor):
          return CreateNotifyActor(system);
        case nameof(CloudConnectorNotifyActor):
          return CreateCloudConnectorNotifyActor(system);
        case nameof(SystemHardwareNotifyActor):
          return CreateSystemHardwareNotifyActor(system);
        default:
          // A null or unknown name, such as "FooActor", falls through to Akka's Nobody reference
          // instead of throwing or returning null.
          return Nobody.Instance;
      }
    }

    private IActorRef CreateNotifyActor(ActorSystem system)
    {
      return system.ActorOf(NotifyActor.CreateProps(_hubHelper));
    }

    private IActorRef CreateCloudConnectorNotifyActor(ActorSystem system)
    {
      return system.ActorOf(CloudConnectorNotifyActor.CreateProps(_cloudConnectorHubHelper));
    }

    private IActorRef CreateSystemHardwareNotifyActor(ActorSystem system)
    {
      return system.ActorOf(SystemHardwareNotifyActor.CreateProps(_hardwareHubHelper));
    }
  }
}
