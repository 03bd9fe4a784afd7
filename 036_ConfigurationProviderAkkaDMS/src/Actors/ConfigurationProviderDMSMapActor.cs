/*
 * Bridges configuration-provider requests and DMS replies over the actor system's event stream, so
 * nothing is sent to this actor directly. PreStart subscribes it to three message types, and
 * PostStop removes those subscriptions. A camera-mapping request is republished as a DMS query.
 * The DMS reply arrives as MappedDMSInfo and is turned into camera info by the injected service.
 * Configuration commands become a DMS command sequence, and each outgoing message carries the
 * incoming RequesterId so it can be matched to its request.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using ConfigurationProvider.Akka.DMS.Services;
using ConfigurationProvider.Akka.Message.Events;
using ConfigurationProvider.Akka.Messages.Commands;
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;

namespace ConfigurationProvider.Akka.DMS.Actors;

public sealed class ConfigurationProviderDMSMapActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    private readonly EventStream _eventStream = Context.System.EventStream;

    private readonly Type[] _topicsToSubscribe =
    {
        typeof(MapConfigurationCameraInfo),
        typeof(MappedDMSInfo),
        typeof(SequenceConfigurationCommands)
    };
    public ConfigurationProviderDMSMapActor(IConfigurationProviderDMSMapService configurationProviderDMSMapService)
    {
        Receive<MapConfigurationCameraInfo>(msg =>
        {
            _log.Info("Received Map Configuration Cameras Request");
            _eventStream.Publish(new MapDMSInfo(msg.RequesterId));
        });
        // Guarded handlers are tried in registration order, so an error result is handled here. A
        // result that is neither error nor ok matches no handler and reaches Unhandled.
        Receive<MappedDMSInfo>(
            msg => msg.Info.IsError,
            msg =>
            {
                _log.Warning("Received Mapped DMS Cameras (ERROR)");
                _eventStream.Publish(new MappedConfigurationCameraInfo(msg.RequesterId, msg.Info.Error));
            });
        Receive<MappedDMSInfo>(
            msg => msg.Info.IsOk,
            msg =>
            {
                _log.Info($"Received Mapped DMS Cameras - {msg.Info.Ok.Count()} Cameras");
                var cameraInfo = configurationProviderDMSMapService.MapThingToCameras(msg.Info.Ok);
                _eventStream.Publish(new MappedConfigurationCameraInfo(msg.RequesterId, cameraInfo));
            });
        Receive<SequenceConfigurationCommands>(msg =>
        {
            _log.Info("Received Sequence Configuration Commands");
            var dmsCommandsSequence = configurationProviderDMSMapService.CreateSequenceOfDMSCommands(msg.Commands.Messages);
            _eventStream.Publish(new DMSCommandSequence(msg.RequesterId, dmsCommandsSequence));
        });
    }
    public static string Name => "ConfigurationProviderDMSMapActor";
    public static Props CreateProps(IConfigurationProviderDMSMapService configurationProviderDMSMapService) =>
        Props.Create<ConfigurationProviderDMSMapActor>(configurationProviderDMSMapService);

    /// <summary>
    /// Only logs the message type name at debug level; the base Unhandled behaviour is not invoked.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug("Message Unhandled: " + message.GetType().Name);
    }

    protected override void PreStart()
    {
        _log.Debug("started.");
        _topicsToSubscribe.ForEach(topic => { _eventStream.Subscribe(Self, topic); });
    }

    protected override void PostStop()
    {
        _log.Debug("stopped.");
        _topicsToSubscribe.ForEach(topic => { _eventStream.Unsubscribe(Self, topic); });
    }
}
