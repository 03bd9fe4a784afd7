/*
 * Maps a notification actor name to a new actor built from one of two injected SignalR hub
 * helpers. NotifyActor gets the software hub helper, while CloudConnectorNotifyActor and
 * RemotePortalNotifyActor both get the cloud connector helper. The two CreateActor overloads make
 * the same choice and differ only in where the actor is created.
 */
using Akka.Actor;
using SelreDor.UI.Akka.Features.Notification.Actors;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.SignalR.Software;

namespace SelreDor.UI.Akka.Features.Notification.Services
{
    public sealed class NotificationActorFactory : INotificationActorFactory
    {
        private readonly SoftwareHubHelper _softwareHubHelper;
        private readonly ICloudConnectorHubHelper _cloudConnectorHubHelper;

        /// <summary>
        /// Both helpers are checked here, so a missing registration fails when the factory is built
        /// rather than on a later CreateActor call.
        /// </summary>
        public NotificationActorFactory(SoftwareHubHelper softwareHubHelper, ICloudConnectorHubHelper cloudConnectorHubHelper)
        {
            ArgumentNullException.ThrowIfNull(softwareHubHelper);
            ArgumentNullException.ThrowIfNull(cloudConnectorHubHelper);

            _softwareHubHelper = softwareHubHelper;
            _cloudConnectorHubHelper = cloudConnectorHubHelper;
        }

        /// <summary>
        /// Creates the actor as a child of the calling actor. The name only selects the type and is
        /// not passed to ActorOf, so each call makes a new actor with a generated name.
        /// </summary>
        public IActorRef CreateActor(string actorName, IUntypedActorContext context)
        {
            IActorRef notifyActorRef;
            switch (actorName)
            {
                case NotifyActor.NAME:
                    notifyActorRef = context.ActorOf(Actors.NotifyActor.CreateProps(_softwareHubHelper));
                    break;
                case CloudConnectorNotifyActor.NAME:
                    notifyActorRef = context.ActorOf(Actors.CloudConnectorNotifyActor.CreateProps(_cloudConnectorHubHelper));
                    break;
                case RemotePortalNotifyActor.NAME:
                    notifyActorRef = context.ActorOf(Actors.RemotePortalNotifyActor.CreateProps(_cloudConnectorHubHelper));
                    break;
                // An unknown or null name yields ActorRefs.Nobody instead of an exception, so
                // callers must compare against it to detect the miss.
                default:
                    notifyActorRef = ActorRefs.Nobody;
                    break;
            }
            return notifyActorRef;
        }

        /// <summary>
        /// Same selection as the context overload, but the actor is created as a top-level actor of
        /// the system rather than under a parent actor.
        /// </summary>
        public IActorRef CreateActor(string actorName, ActorSystem actorSystem)
        {
            IActorRef notifyActorRef;
            switch (actorName)
            {
                case NotifyActor.NAME:
                    notifyActorRef = actorSystem.ActorOf(Actors.NotifyActor.CreateProps(_softwareHubHelper));
                    break;
                case CloudConnectorNotifyActor.NAME:
                    notifyActorRef = actorSystem.ActorOf(Actors.CloudConnectorNotifyActor.CreateProps(_cloudConnectorHubHelper));
                    break;
                case RemotePortalNotifyActor.NAME:
                    notifyActorRef = actorSystem.ActorOf(Actors.RemotePortalNotifyActor.CreateProps(_cloudConnectorHubHelper));
                    break;
                default:
                    notifyActorRef = ActorRefs.Nobody;
                    break;
            }
            return notifyActorRef;
        }
    }
}
