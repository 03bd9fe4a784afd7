/*
 * Runs a device provisioning handshake as an actor with three behaviors: Disconnected, Connected
 * and Provisioned. It subscribes to pub-sub topics through the cluster mediator and hands raw
 * connection and provision content to a mapper child, then acts on the mapped results that come
 * back. A connected report moves it to Connected, which asks for a request payload at once and
 * then on a repeating timer, publishing each mapped payload as a RequestIdentifier. A provision
 * reply with a device ID moves it to Provisioned, stops the timer and publishes FinishProvision.
 * Losing the connection resets it to Disconnected, and from Provisioned also publishes
 * CancelProvision.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.BelraRo.Akka.Configurations;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using Microsoft.Extensions.Options;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Actors;

public class Provisioner : ReceiveActor
{
    public const string Name = "Provisioner";
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    private readonly IActorFactory _actorFactory;
    private readonly IActorRef _mediator;
    private ICancelable? _retryRequest;
    private readonly BelraRoOptions _options;
    private IActorRef? _mapperActor;
    /// <summary>
    /// The mapper is created through the factory as a child of this actor on first access, and that
    /// same reference is reused afterwards; resetting to Disconnected does not clear it.
    /// </summary>
    private IActorRef MapperActor
    {
        get 
        {
            if (_mapperActor is null)
            {
                _mapperActor = _actorFactory.CreateActor("ProvisionMapper", Context);
            }

            return _mapperActor;
        }
    }
    /// <summary>
    /// PreStart and PostStop both walk this one array, so each topic subscribed on start is
    /// unsubscribed on stop.
    /// </summary>
    private readonly String[] topicsSubscribe = [CancelProvision.TOPIC, FinishProvision.TOPIC, ConnectionLost.TOPIC, ConnectionUpdated.TOPIC, Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events.Provisioned.TOPIC];

    public Provisioner(IOptions<BelraRoOptions> options, IActorFactory actorFactory)
    {
        ArgumentNullException.ThrowIfNull(options.Value);
        ArgumentNullException.ThrowIfNull(actorFactory);
        _options = options.Value;
        _actorFactory = actorFactory;
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // Installs the Disconnected behavior without the cancel banner, since nothing has started
        // yet; no retry timer exists at this point.
        SetInitialState(false);
    }

    public static Props CreateProps(IOptions<BelraRoOptions> options, IActorFactory actorFactory) => Props.Create<Provisioner>(options, actorFactory);

    protected override void PreStart()
    {
        topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }

    private void Disconnected()
    {
        Receive<ConnectionUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Disconnected));
            var msgRequest = new MapConnectionInfo(msg.CorrelationId, msg.Content);
            MapperActor.Tell(msgRequest);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error($"[{{ReceiverName}}] [{{Behavior}}] Connection Info Error {{exception}}", Name, nameof(Disconnected), msg.Outcome.Error.Message);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Disconnected));
            // A mapped report of "not connected" while already Disconnected changes nothing.
            if (!msg.Outcome.Ok.Connected)
            {
                _log.Debug($"[{{ReceiverName}}] I'm already disconnected.", Name);
                return;
            }
            _log.Info($"[{{ReceiverName}}] START PROVISION ======================================================================================================================================================", Name);
            // Become replaces the handlers, so the MappedRequestPayload replies caused by the next
            // two steps are handled by Connected.
            Become(Connected);
            RequestIdentification(msg.CorrelationId);
            // The timer keeps sending MapRequestPayload to the mapper with Self as sender, so each
            // mapped reply comes back here. With an initial delay of 5 s and an interval of 10 s,
            // requests go out at 0 s (the direct call above), 5 s, 15 s, 25 s and so on, until the
            // handle stored here is cancelled.
            _retryRequest = Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
                _options.RequestRetry.InitialDelay,
                _options.RequestRetry.Interval,
                MapperActor,
                new MapRequestPayload(msg.CorrelationId),
                Self);
        });
    }

    private void Connected()
    {
        Receive<ConnectionLost>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));
            SetInitialState();
        });

        Receive<ConnectionUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));
            var msgRequest = new MapConnectionInfo(msg.CorrelationId, msg.Content);
            MapperActor.Tell(msgRequest);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error($"[{{ReceiverName}}] [{{Behavior}}] Connection Info Error {{exception}}", Name, nameof(Connected), msg.Outcome.Error.Message);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));
            if (!msg.Outcome.Ok.Connected)
            {
                _log.Debug($"[{{ReceiverName}}] Disconnecting.", Name);
                SetInitialState();
                return;
            }
            _log.Debug($"[{{ReceiverName}}] I'm already connected. Request again Identification", Name);
            // Sends one extra request but leaves the running timer as it is, so no second timer is
            // started.
            RequestIdentification(msg.CorrelationId);
        });

        Receive<MappedRequestPayload>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error($"[{{ReceiverName}}] Request Payload Error {{exception}}", Name, msg.Outcome.Error.Message);
        });

        Receive<MappedRequestPayload>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var requestIdentifier = new RequestIdentifier(msg.CorrelationId, msg.Outcome.Ok);
            // Every mapped payload is published, so while the timer runs one RequestIdentifier
            // goes out per interval until a usable provision reply arrives.
            _mediator.Tell(new Publish(RequestIdentifier.TOPIC, requestIdentifier));
        });

        Receive<Provisioned>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));
            var msgRequest = new MapProvisionInfo(msg.CorrelationId, msg.Content);
            MapperActor.Tell(msgRequest);
        });

        Receive<MappedProvisionInfo>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error($"[{{ReceiverName}}] Provision Info Error {{exception}}", Name, msg.Outcome.Error.Message);
        });

        Receive<MappedProvisionInfo>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            EdgeProvision edgeProvision = msg.Outcome.Ok;
            // Without a device ID the reply is dropped and the actor stays Connected, so the timer
            // keeps asking for identification.
            if (string.IsNullOrEmpty(edgeProvision.DeviceId))
            {
                _log.Error($"[{{ReceiverName}}] Device ID empty", Name);
                return;
            }
            string tenantId = edgeProvision.TenantId;
            // A missing tenant ID does not block provisioning; null and empty are both sent on as
            // an empty string.
            if (string.IsNullOrEmpty(tenantId))
            {
                _log.Warning($"[{{ReceiverName}}] Tenant ID empty", Name);
                tenantId = string.Empty;
            }
            Become(Provisioned);
            // Identification is complete, so the repeating payload requests stop here.
            _retryRequest.CancelIfNotNull();
            var finishProvision = new FinishProvision(
                msg.CorrelationId, 
                edgeProvision.DeviceId,
                tenantId, 
                (int)_options.StartUpDelay.Minimum.TotalSeconds, 
                (int)_options.StartUpDelay.Maximum.TotalSeconds);
            _mediator.Tell(new Publish(FinishProvision.TOPIC, finishProvision));
        });

    }

    private void Provisioned()
    {
        Receive<ConnectionLost>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Provisioned));
            SetInitialState();
            // Subscribers are told to cancel the provision that was finished earlier, after the
            // actor has already reset to Disconnected.
            _mediator.Tell(new Publish(CancelProvision.TOPIC, new CancelProvision(msg.CorrelationId)));
        });

        Receive<ConnectionUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Provisioned));
            var msgRequest = new MapConnectionInfo(msg.CorrelationId, msg.Content);
            MapperActor.Tell(msgRequest);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsError, msg =>
        {
            // In this behavior mapping errors are logged only at Debug level.
            _log.Debug($"[{{ReceiverName}}] [{{Behavior}}] Connection Info Error {{exception}}", Name, nameof(Provisioned), msg.Outcome.Error.Message);
        });

        Receive<MappedConnectionInfo>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Provisioned));
            // A report of "not connected" is handled like ConnectionLost: reset, then publish
            // CancelProvision.
            if (!msg.Outcome.Ok.Connected)
            {
                _log.Debug($"[{{ReceiverName}}] Disconnecting.", Name);
                SetInitialState();
                _mediator.Tell(new Publish(CancelProvision.TOPIC, new CancelProvision(msg.CorrelationId)));
                return;
            }
            // A connected report while provisioned does not restart identification.
            _log.Debug($"[{{ReceiverName}}] I'm already provisioned.", Name);
        });
    }

    /// <summary>
    /// This is the single reset path used by every behavior. It switches back to Disconnected and
    /// cancels any pending retries. CancelIfNotNull allows for the case where no timer was ever
    /// scheduled.
    /// </summary>
    private void SetInitialState(bool log = true)
    {
        if (log)
        {
            _log.Info($"[{{ReceiverName}}] CANCEL PROVISION ====================================================================================================================================================== ", Name);
        };
        Become(Disconnected);
        _retryRequest.CancelIfNotNull();
    }

    private void RequestIdentification(Guid correlationId)
    {
        // This sends only the mapping request. Its MappedRequestPayload reply is handled only by
        // the Connected behavior.
        MapperActor.Tell(new MapRequestPayload(correlationId));
    }
}
