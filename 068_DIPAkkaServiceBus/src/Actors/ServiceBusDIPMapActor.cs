/*
 * Translates between two message vocabularies over Akka distributed pub/sub. The actor subscribes
 * to six topics, converts each message it receives into the matching type from the other side, and
 * publishes that under a topic named after the new type. Requests for hardware info, reading the
 * operation mode and persisting the operation mode travel from ServiceBus types to DIP types.
 * Results travel back the same way. The actor keeps no per-request state, so only the requester id
 * carried in each message links a reply to its request.
 */
using System.Collections.Generic;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using DIP.Akka.Messages.Commands;
using DIP.Akka.Messages.Events;
using DIP.Akka.Messages.Queries;
using ServiceBus.Akka.DTO;
using ServiceBus.Akka.Messages.Commands;
using ServiceBus.Akka.Messages.Events;
using CollectDipOperationMode = DIP.Akka.Messages.Commands.CollectDipOperationMode;
using CollectedSystemHardwareInfo = ServiceBus.Akka.Messages.Events.CollectedSystemHardwareInfo;
using DipOperationModeCollected = DIP.Akka.Messages.Events.DipOperationModeCollected;
using DipOperationModePersisted = DIP.Akka.Messages.Events.DipOperationModePersisted;
using DIPSystemDetails = DIP.Akka.DTO.DIPSystemDetails;
using PersistDipOperationMode = DIP.Akka.Messages.Commands.PersistDipOperationMode;

namespace DIP.Akka.ServiceBus.Actors;

public class ServiceBusDIPMapActor : ReceiveActor
{
    public const string NAME = "ServiceBusDIPMapActor";
    /// <summary>
    /// Topic names come from nameof, so they must equal the nameof-based topics that publishers
    /// use; renaming a message type silently moves it to another topic. Inside namespace
    /// DIP.Akka.ServiceBus, a bare ServiceBus would resolve to the enclosing namespace, so global::
    /// is needed to reach the root ServiceBus namespace.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>
    {
        nameof(CollectSystemHardwareInfo),
        nameof(DIPSystemDetailsMapped),
        nameof(global::ServiceBus.Akka.Messages.Commands.CollectSystemOperationMode),
        nameof(DipOperationModeCollected),
        nameof(global::ServiceBus.Akka.Messages.Commands.PersistSystemOperationMode),
        nameof(DipOperationModePersisted)
    };

    private readonly ILogging _log;
    private readonly IActorRef _mediator;

    public ServiceBusDIPMapActor()
    {
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Registers the Ready handlers; without this call no Receive is registered and every
        // message would go unhandled.
        Become(Ready);
    }

    public static Props CreateProps()
    {
        return Props.Create<ServiceBusDIPMapActor>();
    }

    protected override void PreStart()
    {
        _log.Debug("started.");

        // Subscription is requested by telling the mediator, so it takes effect asynchronously
        // rather than before PreStart returns.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("stopped.");

        // Withdraws the same topics subscribed in PreStart, so the mediator stops routing to this
        // stopped actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        Receive<CollectSystemHardwareInfo>(msg =>
        {
            _log.Info(nameof(CollectSystemHardwareInfo), $"RequesterId: {msg.RequestorId}");

            var requestDIPSystemDetails = new MapDIPSystemDetails(msg.RequestorId);
            // The request is forwarded by requester id only; the DIP side's reply arrives later as
            // DIPSystemDetailsMapped on a subscribed topic.
            _mediator.Tell(new Publish(nameof(MapDIPSystemDetails), requestDIPSystemDetails));
        });

        // The two DIPSystemDetailsMapped handlers are chosen by predicate in registration order; a
        // message matching neither IsError nor IsOk is left unhandled.
        Receive<DIPSystemDetailsMapped>(msg => msg.Info.IsError, msg =>
        {
            _log.Info(nameof(DIPSystemDetailsMapped), $"RequesterId: {msg.RequestorId} - Error: {msg.Info.Error.Message}");

            var collectedSystemDetailsInfo = new CollectedSystemHardwareInfo(msg.RequestorId, msg.Info.Error);
            _mediator.Tell(new Publish(nameof(CollectedSystemHardwareInfo), collectedSystemDetailsInfo));
        });

        Receive<DIPSystemDetailsMapped>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info(nameof(DIPSystemDetailsMapped), $"RequesterId: {msg.RequestorId} - OK");

            DIPSystemDetails response = msg.Info.Ok;
            // Fields are copied positionally, so this argument order must track the
            // SystemHardwareSummary constructor parameter order.
            var systemHardwareSummary = new SystemHardwareSummary(response.Manufacturer, response.SerialNumber, response.Model, response.SystemSKU, response.HostName, response.Cpu, response.Ram, response.ChassisType, response.FamilyName, response.Ctn);

            var collectedSystemDetailsInfo = new CollectedSystemHardwareInfo(msg.RequestorId, systemHardwareSummary);

            _mediator.Tell(new Publish(nameof(CollectedSystemHardwareInfo), collectedSystemDetailsInfo));
        });

        Receive<global::ServiceBus.Akka.Messages.Commands.CollectSystemOperationMode>(msg =>
        {
            _log.Info(nameof(global::ServiceBus.Akka.Messages.Commands.CollectSystemOperationMode), $"RequesterId: {msg.RequesterId}");

            var collectDipOperationMode = new CollectDipOperationMode(msg.RequesterId);
            _mediator.Tell(new Publish(nameof(CollectDipOperationMode), collectDipOperationMode));
        });

        Receive<DipOperationModeCollected>(msg =>
        {
            _log.Info(nameof(DipOperationModeCollected), $"RequesterId: {msg.RequesterId} - IsOk: {msg.Info.IsOk} - IsError: {msg.Info.IsError}");

            // Info is passed through unchanged, so both the success and the error outcome reach
            // the ServiceBus side in this one event type.
            var collected = new SystemOperationModeCollected(msg.RequesterId, msg.Info);
            _mediator.Tell(new Publish(nameof(SystemOperationModeCollected), collected));
        });

        Receive<global::ServiceBus.Akka.Messages.Commands.PersistSystemOperationMode>(msg =>
        {
            _log.Info(nameof(global::ServiceBus.Akka.Messages.Commands.PersistSystemOperationMode), $"RequesterId: {msg.RequesterId} - Operation Mode: {msg.OperationMode}");

            var collectDipOperationMode = new PersistDipOperationMode(msg.RequesterId, msg.OperationMode);
            _mediator.Tell(new Publish(nameof(PersistDipOperationMode), collectDipOperationMode));
        });

        Receive<DipOperationModePersisted>(msg =>
        {
            _log.Info(nameof(DipOperationModePersisted), $"RequesterId: {msg.RequesterId} - IsOk: {msg.Info.IsOk} - IsError: {msg.Info.IsError}");

            // Like the collect case, the persist result is republished as is under the ServiceBus
            // event name.
            var persisted = new SystemOperationModePersisted(msg.RequesterId, msg.Info);
            _mediator.Tell(new Publish(nameof(SystemOperationModePersisted), persisted));
        });
    }
}
