using System;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Enumerations;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using CloudConnector.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Event;
using CloudConnector.Akka.Messages.Events;
using SelreDor.UI.Akka.Notification.Services.Contract;

using CloudConnectorNotification = CloudConnector.Akka.Messages.Events.CloudConnectorNotification;

namespace SelreDor.UI.Akka.Notification.Actors
{
    /// <summary>
    /// Base actor to receive notification from Message Queue (SubscribeActor).
    /// Cluster notification actor will create sub-actor depending on type of notification
    /// and pass the message for the sub-actor to handle it accordingly.
    /// </summary>
    public class ClusterNotifyActor : ReceiveActor
    {
        #region Constant

        /// <summary>
        /// In the code shown, used only as this actor's logger name.
        /// </summary>
        public const string NAME = "ClusterNotifyActor";

        // topics are specified in here
        private readonly string[] _topicsSubscribe =
        {
            CloudConnectorAkka.Topics.Events.CloudConnectorNotification,

            "DipHardwareDetailsAvailable"
        };

        #endregion Constant

        #region Members

        private readonly ILogging _log;

        /// <summary>
        /// The message broker. In this application, it is Topics (pub-sub architecture)
        /// </summary>
        private readonly IActorRef _mediator;

        /// <summary>
        /// Factory to create Actor based on the type of received notification.
        /// </summary>
        private readonly INotificationActorFactory _actorFactory;

        #endregion - Members

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="actorFactory">Factory to create handling worker actor.</param>
        public ClusterNotifyActor(INotificationActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));

            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

            // get cluster mediator from current Context system
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Become(Ready);
        }

        /// <summary>
        /// Create Props for actor in this Class.
        /// </summary>
        /// <param name="actorFactory">Factory to create handling worker actor.</param>
        /// <returns>Properties (log name, mailbox, supervisor etc.)</returns>
        public static Props CreateProps(INotificationActorFactory actorFactory) =>
            Props.Create<ClusterNotifyActor>(actorFactory);

        #endregion - Constructor

        #region Overridden Method

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <summary>
        /// This method is called when the Actor is started.
        /// </summary>
        protected override void PreStart()
        {
            // Each Subscribe is sent with this actor as sender, so the mediator's SubscribeAck
            // comes back here and, having no handler, is only logged by Unhandled. The hardware
            // topic is a string literal and must match the publisher's topic exactly.
            _log.Debug("Started.");

            // Subscribe for all topics mentioned in _topicsSubscribe
            _topicsSubscribe.ForEach(topic =>
                _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        /// <summary>
        /// This method is called after the actor stops running.
        /// </summary>
        protected override void PostStop()
        {
            // On restart, the default PreRestart calls PostStop and PostRestart calls PreStart, so
            // all topics are unsubscribed and then subscribed again.
            _log.Debug("Stopped.");

            // Unsubscribing the topics when actor stopped
            _topicsSubscribe.ForEach(topic =>
                _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>
        /// Default state of receiving message.
        /// </summary>
        private void Ready()
        {
            // Handling notification from CloudConnector.
            // (If something happen in CloudConnector)
            Receive<CloudConnectorNotification>(msg =>
                CreateWorkerToHandleNotification("CloudConnectorNotification", msg));

            // Handling notification when DIP hardware details is available/updated.
            // For DataCollection purposes
            Receive<DipHardwareDetailsAvailable>(msg =>
                CreateWorkerToHandleNotification("DipHardwareDetailsAvailable", msg));
        }

        /// <summary>
        /// Create another actor (worker actor) to handle the notification specifically based on its type.
        /// Then forward the notification to the new worker actor.
        /// 
        /// Factory will take care the creation based on specific messageType.
        /// This design is to isolate worker actor from main actor so the main actor won't
        /// impacted when something happen to the worker (e.g. stuck etc.).
        /// The worker actor handling specific task to notify the HUB.
        /// </summary>
        /// <typeparam name="T">The type of message</typeparam>
        /// <param name="msgType">Name of message type, for logging</param>
        /// <param name="msg">The notification message</param>
        private void CreateWorkerToHandleNotification<T>(string msgType, T msg)
        {
            var workerName = GetProperActorName(msgType);

            // A new worker is created for every notification, using this actor's context, and
            // receives the message with this actor as sender. Notifications therefore run in
            // separate workers, and their hub pushes are not ordered relative to each other.
            _actorFactory.CreateActor(workerName, Context)
                .Tell(msg);
        }

        /// <summary>
        /// Retrieve suitable worker actor name for each type of notification type
        /// </summary>
        /// <param name="msgType">Message Type of notification</param>
        /// <returns>Name of the worked actor.</returns>
        private string GetProperActorName(string msgType)
        {
            // The literals passed from Ready must equal these nameof values, which are the simple
            // type names, for example "CloudConnectorNotification". Any other string yields an
            // empty worker name.
            return msgType switch
            {
                // For notification from CloudConnector
                nameof(CloudConnectorNotification) => CloudConnectorNotifyActor.NAME,

                // For SystemHardwareDetails update
                nameof(DipHardwareDetailsAvailable) => SystemHardwareNotifyActor.NAME,

                _ => string.Empty
            };
        }

        #endregion - Overridden Method
    }
}
