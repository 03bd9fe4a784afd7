/*
 * Drives a device's cloud registration as a state machine over distributed pub-sub. The actor
 * publishes commands to topics, receives the resulting events back through its subscriptions, and
 * republishes each outcome as a CloudConnectorNotification. It starts in Unknown, polls
 * registration status on a timer from PreStart, and lets ChangeBehavior move it to Registered or
 * NotRegistered as updates arrive. A register or unregister request puts it in
 * WaitingRegistration, with both polls cancelled until the matching result event comes in.
 * Connection-status polling is started only on the way into Registered, and both timers are
 * cancelled in PostStop.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.DependencyInjection;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using CloudConnector.Akka.Configurations;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;
using Microsoft.Extensions.Options;

namespace CloudConnector.Akka.Actors;

internal class CloudConnectorActor : ReceiveActor
{
    public const string NAME = nameof(CloudConnectorActor);

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly CloudConnectorOptions _options;

    /// <summary>
    /// Fixed requester ids, created once per actor instance. Every scheduled registration fetch
    /// carries the first id and every connection fetch carries the second.
    /// </summary>
    private readonly Guid _idRegistration;
    private readonly Guid _idConnection;
    private ICancelable? _registrationPoolingScheduler;
    private ICancelable? _connectionPoolingScheduler;
    /// <summary>
    /// Event topics this actor listens on, subscribed in PreStart and unsubscribed in PostStop.
    /// CloudConnectorNotification is not in the list because the actor only publishes it.
    /// </summary>
    private readonly string[] _topicsSubscribe = new[]
    {
        CloudConnectorAkka.Topics.Events.DeviceRegistered,
        CloudConnectorAkka.Topics.Events.DeviceUnregistered,
        CloudConnectorAkka.Topics.Events.RegistrationInfoMapped,
        CloudConnectorAkka.Topics.Events.ConnectionStatusUpdated,
        CloudConnectorAkka.Topics.Events.RegistrationStatusUpdated 
    };

    public CloudConnectorActor(IOptions<CloudConnectorOptions> options)
    {
        _options = options.ThrowIfNull(nameof(options)).Value;
        _log = new Ixdalin.Foundation.Akka.LogHandler.Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        _idRegistration = Guid.NewGuid();
        _idConnection = Guid.NewGuid();

        // Starting state. Until a status arrives, only status fetches and
        // RegistrationStatusUpdated are handled.
        Become(Unknown);
    }

    public static Props CreateProps(IOptions<CloudConnectorOptions> options)
    {
        return Props.Create<CloudConnectorActor>(options);
    }

    /// <summary>
    /// Reached for any message the current state has no handler for, such as FetchConnectionStatus
    /// outside Registered.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");

        // A mapping request that arrives outside Registered is not forwarded. Instead, a
        // DATA_UNAVAILABLE notification is published, so the request still produces a result on
        // the notification topic.
        if (message is MapRegistrationInfo)
            Notify(RegistrationInfoErrorCode.DATA_UNAVAILABLE);
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");

        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        // Polling starts right away so the Unknown state can be resolved by the first
        // RegistrationStatusUpdated.
        _registrationPoolingScheduler = CreateSchedulerToFetchRegistrationStatus();
        
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        _registrationPoolingScheduler.CancelIfNotNull();
        _connectionPoolingScheduler.CancelIfNotNull();
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        
        base.PostStop();
    }

    /// <summary>
    /// Scheduled FetchRegistrationStatus ticks arrive from Self and are forwarded to the commands
    /// topic. The reply event then chooses the next state.
    /// </summary>
    private void Unknown()
    {
        Receive<FetchRegistrationStatus>(msg => _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.FetchRegistrationStatus, msg)));
        Receive<RegistrationStatusUpdated>(msg =>
        {
            ChangeBehavior(msg.Status);
            Notify(msg.Status);
        });
    }

    private void NotRegistered()
    {
        Receive<FetchRegistrationStatus>(msg => _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.FetchRegistrationStatus, msg)));
        Receive<RegistrationStatusUpdated>(msg =>
        {
            ChangeBehavior(msg.Status);
            Notify(msg.Status);
        });

        Receive<RegisterDevice>(msg =>
        {
            _log.Info(nameof(RegisterDevice), nameof(NotRegistered), $"Requester: {msg.RequesterId}");

            // WaitingRegistration has no handler for scheduled fetches, so
            // BecomeWaitingRegistration also cancels both polls.
            BecomeWaitingRegistration();
            _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.RegisterDevice, msg));
        });
    }

    /// <summary>
    /// Only the two outcome events are handled here, and any other message, including a poll tick
    /// already queued, goes to Unhandled. Either outcome restarts registration polling.
    /// </summary>
    private void WaitingRegistration()
    {
        Receive<DeviceRegistered>(msg =>
        {
            _log.Info(nameof(DeviceRegistered), nameof(WaitingRegistration), msg.Status.Name);

            _registrationPoolingScheduler = CreateSchedulerToFetchRegistrationStatus();
            RegistrationStatus status = RegistrationStatus.NOT_REGISTERED;

            if (msg.Status.Success)
            {
                _connectionPoolingScheduler = CreateSchedulerToFetchConnectionStatus();
                status = RegistrationStatus.REGISTERED;
            }

            ChangeBehavior(status);
            Notify(msg.Status);
        });
        Receive<DeviceUnregistered>(msg =>
        {
            _log.Info(nameof(DeviceUnregistered), nameof(WaitingRegistration), msg.Status.Name);

            _registrationPoolingScheduler = CreateSchedulerToFetchRegistrationStatus();
            RegistrationStatus status = RegistrationStatus.NOT_REGISTERED;

            // A failed unregistration means the device is still registered, so connection polling
            // resumes and the state returns to Registered. A successful one leads to
            // NotRegistered.
            if (!msg.Status.Success)
            {
                _connectionPoolingScheduler = CreateSchedulerToFetchConnectionStatus();
                status = RegistrationStatus.REGISTERED;
            }

            ChangeBehavior(status);
            Notify(msg.Status);
        });
    }
    
    private void Registered()
    {
        Receive<FetchRegistrationStatus>(msg => _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.FetchRegistrationStatus, msg)));
        Receive<RegistrationStatusUpdated>(msg =>
        {
            ChangeBehavior(msg.Status);
            Notify(msg.Status);
        });

        Receive<FetchConnectionStatus>(msg => _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.FetchConnectionStatus, msg)));
        // Connection updates only produce a notification and never change state.
        Receive<ConnectionStatusUpdated>(msg => Notify(msg.Status));

        Receive<MapRegistrationInfo>(msg =>
        {
            _log.Info(nameof(MapRegistrationInfo), $"Requester: {msg.RequesterId}");
            _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.MapRegistrationInfo, msg));
        });

        // Info carries either an Ok value or an Error. The one matching IsOk is published, and the
        // ! operators rely on that value being set.
        Receive<RegistrationInfoMapped>(msg =>
        {
            _log.Info(nameof(RegistrationInfoMapped), nameof(Registered), $"Ok: {msg.Info.IsOk}");
            if (msg.Info.IsOk)
                Notify(msg.Info.Ok!);
            else
                Notify(msg.Info.Error!);
        });

        Receive<UnregisterDevice>(msg =>
        {
            _log.Info(nameof(UnregisterDevice), $"Requester: {msg.RequesterId}");

            BecomeWaitingRegistration();
            _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Commands.UnregisterDevice, msg));
        });
    }

    /// <summary>
    /// Maps a status to a state: REGISTERED goes to Registered, NOT_REGISTERED to NotRegistered,
    /// and any other value to Unknown. Leaving for a state other than Registered cancels connection
    /// polling.
    /// </summary>
    private void ChangeBehavior(RegistrationStatus status)
    {
        if (status.Equals(RegistrationStatus.REGISTERED))
        {
            Become(Registered);
            // Prevents a second repeating timer from being started when a REGISTERED update
            // arrives while polling is already running, which happens on each registration poll
            // that reports REGISTERED.
            if (_connectionPoolingScheduler == null || _connectionPoolingScheduler.IsCancellationRequested)
                _connectionPoolingScheduler = CreateSchedulerToFetchConnectionStatus();
        }
        else if (status.Equals(RegistrationStatus.NOT_REGISTERED))
        {
            _connectionPoolingScheduler.CancelIfNotNull();
            Become(NotRegistered);
        }
        else
        {
            _connectionPoolingScheduler.CancelIfNotNull();
            Become(Unknown);
        }
    }

    /// <summary>
    /// Both polls stop while a register or unregister request is pending. The outcome handlers in
    /// WaitingRegistration start them again.
    /// </summary>
    private void BecomeWaitingRegistration()
    {
        Become(WaitingRegistration);

        _registrationPoolingScheduler.CancelIfNotNull();
        _connectionPoolingScheduler.CancelIfNotNull();
    }

    private void Notify(object data)
    {
        CloudConnectorNotification notification = new(data);
        _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Events.CloudConnectorNotification, notification));
    }

    /// <summary>
    /// The compiler picks this overload for arguments typed as Enumeration. Both overloads publish
    /// to the same notification topic.
    /// </summary>
    private void Notify(Enumeration status)
    {
        CloudConnectorNotification notification = new(status);
        _mediator.Tell(new Publish(CloudConnectorAkka.Topics.Events.CloudConnectorNotification, notification));
    }

    /// <summary>
    /// The first tick fires after InitialDelay and then repeats every PoolingInterval. For example,
    /// 5 s and 30 s give fetches at 5, 35 and 65 s. The message goes to Self with no sender, so the
    /// current state's handler decides whether to forward it.
    /// </summary>
    private ICancelable CreateSchedulerToFetchRegistrationStatus()
    {
        return Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
            _options.InitialDelay,
            _options.PoolingInterval,
            Self,
            new FetchRegistrationStatus(RequesterId: _idRegistration),
            ActorRefs.NoSender);
    }

    private ICancelable CreateSchedulerToFetchConnectionStatus()
    {
        return Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
            _options.InitialDelay,
            _options.PoolingInterval,
            Self,
            new FetchConnectionStatus(RequesterId: _idConnection),
            ActorRefs.NoSender);
    }
}
