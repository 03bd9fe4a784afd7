/*
 * Turns requests for all installed Scoop applications, or for one application's info, into command
 * sequences run by worker actors, then publishes the mapped result over distributed pub/sub.
 * MapAppsInstalled and MapAppInfo arrive on their subscribed topics. Each one builds an info
 * command, wraps it in a no-wait process, hands it to a new worker and records the worker under
 * the requestor id. When a ProcessSequenceExecuted with that id arrives, the worker is stopped and
 * the result is validated. Then either the full app dictionary or a single app's details is
 * published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Scoop.Akka.DTO;
using Scoop.Akka.DTO.Interface;
using Scoop.Akka.Messages.Commands;
using Scoop.Akka.Messages.Events;
using Scoop.Akka.Services;
using SharedDomain;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;

namespace Scoop.Akka.Actors
{
    public class ScoopInfoActor : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string Name = "ScoopInfoActor";
        /// <summary>
        /// Component name that stands for all installed apps. RetrieveScoopInfo compares against it
        /// to choose which event to publish, so a MapAppInfo whose AppName is exactly "system" also
        /// gets the full-list event.
        /// </summary>
        private const string DEFAULT_COMPONENT = "system";

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Topics subscribed in PreStart and unsubscribed in PostStop; they match the Topic values
        /// of MapAppInfo and MapAppsInstalled.
        /// </summary>
        private readonly IEnumerable<string> topicsSubscribe = new List<string>()
        {
            "MapAppInfo",
            "MapAppsInstalled"
        };

        private readonly ICommandProviderService _scoopMapService;
        private readonly IProcessService _processService;
        private readonly IValidateProcessedInfo _validateProcessedInfo;
        private readonly IScoopActorFactory _actorFactory;
        /// <summary>
        /// Pending requests keyed by requestor id, holding the requested component name and the
        /// worker running it. Entries are added when a request starts and removed when its
        /// ProcessSequenceExecuted arrives.
        /// </summary>
        private IDictionary<Guid, (string, IActorRef)> _workers;

        public ScoopInfoActor(
            IScoopActorFactory actorFactory,
            ICommandProviderService scoopMapService,
            IProcessService processService,
            IValidateProcessedInfo validateProcessedInfo)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _scoopMapService = scoopMapService.ThrowIfNull(nameof(scoopMapService));
            _processService = processService.ThrowIfNull(nameof(processService));
            _validateProcessedInfo = validateProcessedInfo.ThrowIfNull(nameof(validateProcessedInfo));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _workers = new Dictionary<Guid, (string componentName, IActorRef actorRef)>();
            // Installs the Ready handlers, which are the only message handlers this actor has.
            Become(Ready);
        }

        /// <summary>
        /// Gets a <see cref="Props"/> object that can be used to create a new instance of the
        /// <see cref="ScoopInfoActor"/> class using Akka.NET.
        /// </summary>
        public static Props CreateProps(
            IScoopActorFactory actorFactory,
            ICommandProviderService scoopMapService,
            IProcessService processService,
            IValidateProcessedInfo validateProcessedInfo)
        {
            return Props.Create(() => new ScoopInfoActor(
                actorFactory,
                scoopMapService,
                processService,
                validateProcessedInfo));
        }

        /// <summary>
        /// Only logs the unmatched message's type at debug level; it does not call the base
        /// implementation.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            // Subscribing through the mediator routes messages published on these topics to this
            // actor.
            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Subscribe(topic, Self));
            });
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Unsubscribe(topic, Self));
            });
            base.PostStop();
        }

        private void Ready()
        {
            Receive<MapAppsInstalled>(msg =>
            {
                _log.Info(nameof(MapAppsInstalled), $"Requestor: {msg.RequestorId}");
                RequestScoopInfo(msg.RequestorId, DEFAULT_COMPONENT);
            });

            Receive<MapAppInfo>(msg =>
            {
                _log.Info(nameof(MapAppInfo), $"Requestor: {msg.RequestorId} - App: {msg.AppName}");
                RequestScoopInfo(msg.RequestorId, msg.AppName);
            });

            Receive<ProcessSequenceExecuted>(msg =>
            {
                _log.Info(nameof(ProcessSequenceExecuted), $"Executed: {msg}");
                RetrieveScoopInfo(msg);
            });
        }

        /// <summary>
        /// Starts one request. It builds an info command for the component with a default Timeout,
        /// maps it to a component command sequence, and wraps it as a no-wait process for the
        /// requestor. It then sends the process to a fresh worker created through the factory with
        /// this actor's context.
        /// </summary>
        private void RequestScoopInfo(Guid requestorId, string componentName)
        {
            var selreDorCommand = new SelreDorCommand(Guid.NewGuid(), CommandType.info, componentName, string.Empty, new Timeout());
            var sequence = new Sequence<ComponentCommand>(_scoopMapService.MapFromCommandSequence(selreDorCommand));
            var sequenceProcess = _processService.CreateCommandSequenceNoWait(requestorId, sequence, selreDorCommand.Timeout);
            var actorWorker = _actorFactory.CreateActor("ProcessActor", Context);
            actorWorker.Tell(sequenceProcess);
            // Dictionary.Add throws if the requestor id already has a pending entry, so each id
            // may have only one outstanding request at a time.
            _workers.Add(requestorId, (componentName, actorWorker));
        }

        private void RetrieveScoopInfo(ProcessSequenceExecuted msg)
        {
            // A result whose requester id has no pending entry is dropped silently, for example a
            // second result for a request that has already finished.
            if (!_workers.TryGetValue(msg.RequesterId, out (string componentName, IActorRef actorRef) workerComponent))
            {
                return;
            }

            // The worker is stopped and forgotten before validation, so it is released even when
            // validation fails.
            Context.Stop(workerComponent.actorRef);
            _workers.Remove(msg.RequesterId);

            var isDefault = workerComponent.componentName.Equals(DEFAULT_COMPONENT);
            var validation = _validateProcessedInfo.Validate(msg);
            if (validation.IsError)
            {
                _log.Error($"Request command executed: {msg}.");
            }

            // On a validation error the result stays an empty dictionary instead of failing; the
            // error is only logged.
            IDictionary<string, IAppDetails> installedApps = new Dictionary<string, IAppDetails>();
            if (validation.IsOk)
            {
                installedApps = validation.Ok;
            }

            // Full-list requests publish the whole dictionary, which is empty if validation
            // failed.
            if (isDefault)
            {
                _mediator.Tell(new Publish(
                    nameof(MappedAppsInstalled),
                    new MappedAppsInstalled(
                        msg.RequesterId,
                        installedApps)));
                return;
            }

            // The match ignores case, so a request for "git" finds a key "Git".
            var installedApp = installedApps
                .Where(pair => pair.Key.Equals(workerComponent.componentName, StringComparison.OrdinalIgnoreCase));

            MappedAppInfo eventMapInfo;
            if (installedApp.Any())
            {
                eventMapInfo = new MappedAppInfo(
                    msg.RequesterId,
                    installedApp.FirstOrDefault().Value);
            }
            else
            {
                // A missing app still gets an answer: an AppDetails carrying only the name, with
                // empty version and owner.
                eventMapInfo = new MappedAppInfo(
                    msg.RequesterId,
                    new AppDetails(workerComponent.componentName));
            }

            _mediator.Tell(new Publish(
                nameof(MappedAppInfo),
                eventMapInfo));
        }
    }
}
