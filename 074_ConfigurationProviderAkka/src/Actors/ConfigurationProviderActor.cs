/*
 * Runs a camera configuration sync over the actor system's event stream. A file-change notice
 * triggers a request to map provider cameras. A successful provider mapping is stored and triggers
 * a request to map configuration cameras. A successful configuration mapping is combined with the
 * stored provider list by the injected service, and the resulting commands are published. Each
 * step passes the incoming RequesterId along, and error results are only logged, which ends that
 * run.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Collections.Generic;
using ConfigurationProvider.Akka.Message.Events;
using ConfigurationProvider.Akka.Messages.Commands;
using ConfigurationProvider.Akka.Services;

namespace ConfigurationProvider.Akka.Actors;

public sealed class ConfigurationProviderActor : ReceiveActor
{
    #region Attributes

    private readonly ILoggingAdapter _log;
    private readonly EventStream _eventStream;

    /// <summary>
    /// Types subscribed in PreStart and unsubscribed in PostStop, so the actor gets these messages
    /// from the event stream without being addressed directly.
    /// </summary>
    private readonly Type[] _topicsToSubscribe =
    {
        typeof(CameraConfigurationChanged),
        typeof(MappedProviderCameraInfo),
        typeof(MappedConfigurationCameraInfo),
    };

    /// <summary>
    /// Set by the provider mapping handler and read when the configuration mapping arrives, so that
    /// result must come first in a run.
    /// </summary>
    private IEnumerable<CameraInfo> _providerCameras;
    private IEnumerable<CameraInfo> _configurationCameras;

    #endregion

    #region Constructor

    public ConfigurationProviderActor(IConfigurationProviderService configurationProviderService)
    {
        _log = Context.GetLogger();
        _eventStream = Context.System.EventStream;

        Receive<CameraConfigurationChanged>(msg =>
        {
            _log.Info($"Received Provider File Changed - {msg.FullPath}");
            _eventStream.Publish(new MapProviderCameraInfo(msg.RequesterId, msg.FullPath, msg.IsEncrypted));
            _log.Info("====================================================================================================================================================== SYNC OPERATION START ");
        });

        // Handlers for one type are tried in registration order, and the predicate picks the error
        // or success branch.
        Receive<MappedProviderCameraInfo>(msg => msg.Info.IsError, msg =>
        {
            _log.Warning("Received Provider Cameras Mapped (ERROR)");
        });

        Receive<MappedProviderCameraInfo>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info($"Received Provider Cameras Mapped - {msg.Info.Ok.Count()} Cameras");

            _providerCameras = msg.Info.Ok;
            _eventStream.Publish(new MapConfigurationCameraInfo(msg.RequesterId));
        });

        Receive<MappedConfigurationCameraInfo>(msg => msg.Info.IsError, msg =>
        {
            _log.Warning("Received Configuration Cameras Mapped (ERROR)");
        });

        Receive<MappedConfigurationCameraInfo>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info($"Received Configuration Cameras Mapped - {msg.Info.Ok.Count()} Cameras");
            _configurationCameras = msg.Info.Ok;

            // The service gets provider cameras first and configuration cameras second, and its
            // commands are wrapped in a Sequence before publishing.
            var sequenceOfCommands = new Sequence<ConfigurationCommand>(configurationProviderService.CreateSequenceOfCommands(_providerCameras, _configurationCameras));
            _eventStream.Publish(new SequenceConfigurationCommands(msg.RequesterId, sequenceOfCommands));
        });
    }

    #endregion

    #region Akka Actor Plumbing

    public static Props CreateProps(IConfigurationProviderService configurationProviderService) => Props.Create<ConfigurationProviderActor>(configurationProviderService);

    public static string Name => "ConfigurationProviderActor";

    /// <summary>
    /// The base method is not called, so messages that match no handler are only logged at debug
    /// level.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug($"Message Unhandled: {message.GetType().Name}");
    }

    protected override void PreStart()
    {
        _log.Debug("started.");

        _topicsToSubscribe.ForEach(topic
            => _eventStream.Subscribe(Self, topic)
        );
    }

    protected override void PostStop()
    {
        _log.Debug("stopped.");

        // Removes each subscription made in PreStart.
        _topicsToSubscribe.ForEach(topic
            => _eventStream.Unsubscribe(Self, topic)
        );
    }

    #endregion
}
