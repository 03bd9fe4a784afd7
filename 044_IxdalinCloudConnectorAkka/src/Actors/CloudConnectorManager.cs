/*
 * Drives a device through registration, provisioning and unregistration as a state machine, and
 * talks to other components only through the distributed pub-sub mediator. The constructor asks
 * for the registration status and starts in Unknown. A RegistrationStatusUpdated reply then moves
 * the actor, through ChangeBehavior, to Registered or NotRegistered. A RegisterDevice in
 * NotRegistered passes through WaitingCertificate and WaitingProvision, both guarded by a receive
 * timeout, and ends in Registered or back in NotRegistered. Every outcome is republished as a
 * CloudConnectorNotification through Notify, and messages the current state does not match go to
 * Unhandled.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Configurations;
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Features.Register;
using Ixdalin.CloudConnector.Akka.Features.Register.ValueObject;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;
using Ixdalin.CloudConnector.Akka.Messages.Events;
using Microsoft.Extensions.Options;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo;
using Ixdalin.CloudConnector.Akka.Features.Connection;

namespace Ixdalin.CloudConnector.Akka.Actors;

/// <summary>
/// CloudConnectorManager is the root actor when the actor system lifetime starts.
/// It holds the logic whether the device shall be registered and provisioned.
/// The responsability of the CloudConnectorManager is to keep device provisioned and connected
/// </summary>
public class CloudConnectorManager : ReceiveActor
{
    /// <summary>
    /// Used as the actor label in every log line.
    /// </summary>
    public const string Name = "CloudConnectorManager";
    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly CloudConnectorOptions _options;
    /// <summary>
    /// Correlation id of the startup registration-status request, created once per actor instance.
    /// </summary>
    private readonly Guid _idRegistration;
    /// <summary>
    /// One correlation id, reused for every FetchConnectionStatus this instance publishes after a
    /// REGISTERED status update.
    /// </summary>
    private readonly Guid _idConnection;
    /// <summary>
    /// Set when RegisterDevice arrives and read again once the certificate succeeds, so
    /// provisioning uses the same data as the certificate request.
    /// </summary>
    private RegisterData _registerData;
    /// <summary>
    /// Event topics this actor reacts to, subscribed in PreStart and unsubscribed in PostStop.
    /// Command topics it only publishes to, such as FetchRegistrationStatus, are not in this list.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    {
        DeviceCertificateCreated.TOPIC,
        DeviceProvisioned.TOPIC,
        DeviceUnregistered.TOPIC,
        RegistrationStatusUpdated.TOPIC,
        RemoteInfoMapped.TOPIC,
        ConnectionStatusUpdated.TOPIC
    };

    public CloudConnectorManager(IOptions<CloudConnectorOptions> options)
    {
        // Construction fails when the options carry no value, since the timeouts are read from
        // them later.
        ArgumentNullException.ThrowIfNull(options.Value);
        _options = options.Value;
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _idRegistration = Guid.NewGuid();
        _idConnection = Guid.NewGuid();
        FetchRegistrationStatus fetchRegistrationStatus = new(_idRegistration);
        // The false flag asks the mediator to deliver to every subscriber of the topic rather than
        // to one per group.
        _mediator.Tell(new Publish(FetchRegistrationStatus.TOPIC, fetchRegistrationStatus, false));
        // Sets the first behavior, so only Unknown's handlers are active until a
        // RegistrationStatusUpdated arrives.
        Become(Unknown);
    }

    public static Props CreateProps(IOptions<CloudConnectorOptions> options) =>
        Props.Create<CloudConnectorManager>(options);

    /// <summary>
    /// Called for any message the current behavior does not match. A MapRemoteInfo outside
    /// Registered is answered with DATA_UNAVAILABLE under a fresh Guid, because the request's own
    /// correlation id is not read here. Every other type falls through the switch, and
    /// base.Unhandled is not called.
    /// </summary>
    protected override void Unhandled(object message)
    {
        switch (message)
        {
            case MapRemoteInfo:
                Notify(Guid.NewGuid(), RemoteInfoErrorCode.DATA_UNAVAILABLE);
                break;
        }
    }

    protected override void PreStart()
    {
        // Subscribes Self, so events on these topics arrive in whatever behavior is current.
        _topicsSubscribe.ForEach(
            topic => _mediator.Tell(new Subscribe(topic, Self))
        );
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(
            topic => _mediator.Tell(new Unsubscribe(topic, Self))
        );
        base.PostStop();
    }

    /// <summary>
    /// Initial state. Waits for the registration status.
    /// </summary>
    private void Unknown()
    {
        Receive<FetchRegistrationStatus>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Unknown));
            // A FetchRegistrationStatus sent straight to this actor is passed on to its topic
            // unchanged, keeping the caller's correlation id.
            _mediator.Tell(new Publish(FetchRegistrationStatus.TOPIC, msg));
        });
        Receive<RegistrationStatusUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Unknown));
            // ChangeBehavior swaps the handlers for the next message only; this handler still runs
            // to its end, so the Notify and the connection fetch below happen whatever the new
            // state is.
            ChangeBehavior(msg.Status);
            Notify(msg.CorrelationId, msg.Status);
            // Only a REGISTERED outcome triggers a connection status request, and its answer,
            // ConnectionStatusUpdated, is handled only in Registered.
            if (msg.Status.Equals(RegistrationStatus.REGISTERED))
            {
                FetchConnectionStatus fetchConnectionStatus = new(_idConnection);
                _mediator.Tell(new Publish(FetchConnectionStatus.TOPIC, fetchConnectionStatus));
            }
        });
    }

    /// <summary>
    /// CloudConnector is not registered. Listen to RegisterDevice Commands.
    /// </summary>
    private void NotRegistered()
    {
        Receive<FetchRegistrationStatus>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(NotRegistered));
            _mediator.Tell(new Publish(FetchRegistrationStatus.TOPIC, msg));
        });
        // Same handling as in Unknown, so an externally reported status can also move the actor
        // out of NotRegistered.
        Receive<RegistrationStatusUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(NotRegistered));
            ChangeBehavior(msg.Status);
            Notify(msg.CorrelationId, msg.Status);
            if (msg.Status.Equals(RegistrationStatus.REGISTERED))
            {
                FetchConnectionStatus fetchConnectionStatus = new(_idConnection);
                _mediator.Tell(new Publish(FetchConnectionStatus.TOPIC, fetchConnectionStatus));
            }
        });
        Receive<RegisterDevice>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // The state changes before the command is published, so the DeviceCertificateCreated
            // reply finds WaitingCertificate's handlers.
            Become(WaitingCertificate);
            // The receive timeout fires if no message arrives within the period. It covers the
            // certificate stage and is set again for the provisioning stage.
            SetReceiveTimeout(_options.TimeoutProvisioning);
            // Kept for the provisioning step, which needs the same data after the certificate
            // arrives.
            _registerData = msg.Data;
            CreateDeviceCertificate createCertificate = new(msg.CorrelationId, _registerData);
            _mediator.Tell(new Publish(CreateDeviceCertificate.TOPIC, createCertificate));
        });
    }

    /// <summary>
    /// A certificate or provisioning wait that times out returns to NotRegistered.
    /// </summary>
    private void HandleRegistrationTimeout(ReceiveTimeout msg)
    {
        // Shared by both waiting states. It clears the timeout so that it cannot fire again in
        // NotRegistered. It notifies NOT_REGISTERED under a new Guid because the RegisterDevice
        // correlation id is not kept.
        _log.ReceiveMessageInfo(Name, msg, Sender, "Stage : {status}");
        SetReceiveTimeout(null);
        RegistrationStatus status = RegistrationStatus.NOT_REGISTERED;
        ChangeBehavior(status);
        Notify(Guid.NewGuid(), status);
    }

    /// <summary>
    /// Waiting Device Certificate.
    /// </summary>
    private void WaitingCertificate()
    {
        // The two DeviceCertificateCreated handlers split on Status.Success, so exactly one of
        // them matches any such message.
        Receive<ReceiveTimeout>(HandleRegistrationTimeout);
        Receive<DeviceCertificateCreated>(
            msg => !msg.Status.Success,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                // On failure the timeout is cleared and the actor returns to NotRegistered. The
                // notification carries the certificate status itself, not a RegistrationStatus.
                SetReceiveTimeout(null);
                RegistrationStatus status = RegistrationStatus.NOT_REGISTERED;
                ChangeBehavior(status);
                Notify(msg.CorrelationId, msg.Status);
            });
        Receive<DeviceCertificateCreated>(
           msg => msg.Status.Success,
           msg =>
           {
               _log.ReceiveMessageInfo(Name, msg, Sender);
                // Restarting the timeout gives provisioning its own full period. With
                // TimeoutProvisioning at 30 seconds, that is 30 s for the certificate plus another
                // 30 s for provisioning, not 30 s in total.
                SetReceiveTimeout(_options.TimeoutProvisioning);
                Become(WaitingProvision);
               // Reuses the request's correlation id, so subscribers can link provisioning to the
               // original RegisterDevice.
               ProvisionDevice provisionDevice = new(msg.CorrelationId, _registerData);
               _mediator.Tell(new Publish(ProvisionDevice.TOPIC, provisionDevice));
           });
    }

    /// <summary>
    /// Waiting Provision. Waits for DeviceProvisioned event.
    /// </summary>
    private void WaitingProvision()
    {
        // A timeout here also returns to NotRegistered, with no retry of provisioning.
        Receive<ReceiveTimeout>(HandleRegistrationTimeout);
        Receive<DeviceProvisioned>(
            msg => !msg.Status.Success,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                SetReceiveTimeout(null);
                RegistrationStatus status = RegistrationStatus.NOT_REGISTERED;
                ChangeBehavior(status);
                Notify(msg.CorrelationId, msg.Status);
            });
        Receive<DeviceProvisioned>(
                      msg => msg.Status.Success,
                      msg =>
                      {
                          _log.ReceiveMessageInfo(Name, msg, Sender);
                          // On success the timeout is cleared and the actor moves to Registered.
                          // Unlike a REGISTERED RegistrationStatusUpdated, this path publishes no
                          // FetchConnectionStatus.
                          SetReceiveTimeout(null);
                          RegistrationStatus status = RegistrationStatus.REGISTERED;
                          ChangeBehavior(status);
                          Notify(msg.CorrelationId, msg.Status);
                      });
    }

    /// <summary>
    /// The device is registered
    /// </summary>
    private void Registered()
    {
        Receive<FetchRegistrationStatus>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Registered));
            _mediator.Tell(new Publish(FetchRegistrationStatus.TOPIC, msg));
        });
        Receive<RegistrationStatusUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Registered));
            ChangeBehavior(msg.Status);
            Notify(msg.CorrelationId, msg.Status);
            if (msg.Status.Equals(RegistrationStatus.REGISTERED))
            {
                FetchConnectionStatus fetchConnectionStatus = new(_idConnection);
                _mediator.Tell(new Publish(FetchConnectionStatus.TOPIC, fetchConnectionStatus));
            }
        });
        // Connection status is only relayed as a notification and does not change the behavior.
        Receive<ConnectionStatusUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            Notify(msg.CorrelationId, msg.Status);
        });
        Receive<MapRemoteInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Only in Registered is MapRemoteInfo forwarded; in any other state it reaches
            // Unhandled.
            _mediator.Tell(new Publish(MapRemoteInfo.TOPIC, msg));
        });
        Receive<RemoteInfoMapped>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            if (msg.Outcome.IsOk)
            {
                // The cast selects the object overload of Notify for the Ok value.
                Notify(msg.CorrelationId, (object)msg.Outcome.Ok);
            }
            else
            {
                Notify(msg.CorrelationId, msg.Outcome.Error);
            }
        });
        Receive<UnregisterDevice>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Becomes WaitingUnregistration before publishing. That state has no receive timeout,
            // and until DeviceUnregistered arrives every other message goes to Unhandled.
            Become(WaitingUnregistration);
            _mediator.Tell(new Publish(UnregisterDevice.TOPIC, msg));
        });
    }

    /// <summary>
    /// Waiting Unregistration.
    /// </summary>
    private void WaitingUnregistration()
    {
        Receive<DeviceUnregistered>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Defaults to REGISTERED, so a failed unregistration returns the actor to Registered
            // and only success moves it to NotRegistered.
            RegistrationStatus status = RegistrationStatus.REGISTERED;
            if (msg.Status.Success)
            {
                status = RegistrationStatus.NOT_REGISTERED;
            }
            ChangeBehavior(status);
            Notify(msg.CorrelationId, msg.Status);
        });
    }

    /// <summary>
    /// Change Behavior
    /// </summary>
    private void ChangeBehavior(RegistrationStatus status)
    {
        // Maps REGISTERED to Registered and NOT_REGISTERED to NotRegistered; any other value falls
        // back to Unknown. Become replaces the current handlers rather than stacking them, so
        // repeated calls do not build up behaviors.
        if (status.Equals(RegistrationStatus.REGISTERED))
        {
            Become(Registered);
        }
        else
        if (status.Equals(RegistrationStatus.NOT_REGISTERED))
        {
            Become(NotRegistered);
        }
        else
        {
            Become(Unknown);
        }
    }

    /// <summary>
    /// Notify notifications
    /// </summary>
    private void Notify(Guid correlationId, object data)
    {
        // Every outcome leaves the actor as a CloudConnectorNotification on this one topic, and
        // subscribers match it to their requests by correlationId.
        CloudConnectorNotification notification = new(correlationId, data);
        _mediator.Tell(new Publish(CloudConnectorNotification.TOPIC, notification));
    }

    /// <summary>
    /// Notify notifications
    /// </summary>
    private void Notify(Guid correlationId, Ixdalin.Foundation.Enumeration status)
    {
        // Calls with an Enumeration argument bind here. It builds and publishes the notification
        // the same way as the object overload.
        CloudConnectorNotification notification = new(correlationId, status);
        _mediator.Tell(new Publish(CloudConnectorNotification.TOPIC, notification));
    }
}
