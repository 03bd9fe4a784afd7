/*
 * Bridges the UI's operation-mode messages and the SDK's device operation manager. The actor
 * subscribes to three UI message types on the local event stream and turns each into an SDK
 * command for the device operation manager. It turns the manager's persisted and mapped replies
 * back into UI events published on the same stream. Subscriptions are opened in PreStart and
 * closed in PostStop, and the handlers exist only after the constructor switches to Ready.
 */
#region using directives

using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK.Features.Operation.Actors;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

#endregion

namespace SelreDor.UI.Akka.SDK.Actors;

internal sealed class OperationModeManagerMapActor : ReceiveActor
{
    public const string NAME = nameof(OperationModeManagerMapActor);
    private readonly IActorRef _deviceOperationManager;

    /// <summary>
    /// Message types this actor listens for on the system event stream; PreStart and PostStop walk
    /// the same array, so a type added here is both subscribed and unsubscribed.
    /// </summary>
    private readonly Type[] _topicsSubscribe =
    {
        typeof(PersistOperationMode),
        typeof(ResumeOperationModeInstallation),
        typeof(MapOperationMode)
    };

    private readonly ILoggingAdapter _log = Context.GetLogger();

    public OperationModeManagerMapActor(
        IRequiredActor<DeviceOperationManager> deviceOperationManager)
    {
        _deviceOperationManager = deviceOperationManager.ActorRef;
        // Registers the Ready handlers; without this call the actor has no Receive handlers for
        // any message.
        Become(Ready);
    }

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic
            => Context.System.EventStream.Subscribe(Self, topic)
        );
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic
            => Context.System.EventStream.Unsubscribe(Self, topic)
        );
        base.PostStop();
    }

    private void Ready()
    {
        Receive<PersistOperationMode>(msg =>
        {
            // The UI status is turned into a mode name before sending; Tell from inside the actor
            // passes this actor as sender, so a reply to Sender reaches the
            // DeviceOperationModePersisted handlers below.
            var command = new PersistDeviceOperationMode(msg.CorrelationId,
                OperationModeStatus.GetOperationModeName(msg.Status));
            _deviceOperationManager.Tell(command);
        });
        // Error and Ok outcomes are told apart by their predicates; errors are logged and published
        // as a failed result.
        Receive<DeviceOperationModePersisted>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error(msg.Outcome.Error, $"Error while persisting operation mode: {msg.Outcome.Error.Message}");
            var @event = new OperationModePersisted(Ixdalin.Foundation.Result.Error<string>(msg.Outcome.Error));
            Context.System.EventStream.Publish(@event);
        });
        Receive<DeviceOperationModePersisted>(msg => msg.Outcome.IsOk, msg =>
        {
            var value = msg.Outcome.Ok.OperationMode;
            _log.Info($"Received operation mode persisted: {value}");
            var @event = new OperationModePersisted(Ixdalin.Foundation.Result.Ok(value));
            Context.System.EventStream.Publish(@event);
        });
        Receive<ResumeOperationModeInstallation>(msg =>
        {
            // A fresh correlation id and an empty string are passed, and Forward keeps the current
            // Sender as the reply target instead of this actor, so no reply to this command passes
            // through here.
            var command = new ResumeInstallPackage(Guid.NewGuid(), msg.Timeout, string.Empty,
                new PackageElement(msg.Name, msg.Version));
            _deviceOperationManager.Forward(command);
        });
        Receive<MapOperationMode>(
            msg =>
            {
                _log.Info("MapDeviceOperationMode");
                // The mapping request carries a fixed five-second timeout, unlike the resume
                // command, which takes its timeout from the incoming message.
                var command = new MapDeviceOperationMode(msg.CorrelationId, TimeSpan.FromSeconds(5));
                _deviceOperationManager.Tell(command);
            }
        );
        Receive<MappedDeviceOperationMode>(msg => msg.Outcome.IsError, msg =>
        {
            _log.Error(msg.Outcome.Error, $"Error while getting operation mode: {msg.Outcome.Error.Message}");
            var @event = new OperationModeMapped(Ixdalin.Foundation.Result.Error<string>(msg.Outcome.Error));
            Context.System.EventStream.Publish(@event);
        });
        Receive<MappedDeviceOperationMode>(msg => msg.Outcome.IsOk, msg =>
        {
            var value = msg.Outcome.Ok.OperationMode;
            _log.Info($"Received operation mode: {value}");
            var @event = new OperationModeMapped(Ixdalin.Foundation.Result.Ok(value));
            Context.System.EventStream.Publish(@event);
        });
    }
}
