using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using ConfigurationProvider.Akka.Message.Events;
using ConfigurationProvider.Akka.Messages.Commands;
using GARTEVO.Akka;
using GARTEVO.Akka.Message.Commands;
using GARTEVO.Akka.Message.Events;

namespace ConfigurationProvider.Akka.GARTEVO.Actors;

/// <summary>
/// Joins the configuration provider to the GARTEVO camera export over the event stream, as
/// ConfigurationProviderDMSMapActor joins it to the DMS: MapProviderCameraInfo becomes DecryptFile,
/// and the DecryptedFile reply becomes MappedProviderCameraInfo.
/// </summary>
public sealed class ConfigurationProviderGARTEVOMapActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    private readonly EventStream _eventStream = Context.System.EventStream;

    private readonly Type[] _topicsToSubscribe =
    {
        typeof(MapProviderCameraInfo),
        typeof(DecryptedFile)
    };

    public ConfigurationProviderGARTEVOMapActor()
    {
        Receive<MapProviderCameraInfo>(msg =>
        {
            _log.Info("Received Map Provider Cameras Request");
            _eventStream.Publish(new DecryptFile(msg.RequesterId, msg.FullPath, msg.IsEncrypted));
        });
        Receive<DecryptedFile>(
            msg => msg.Info.IsError,
            msg =>
            {
                _log.Warning("Received Decrypted File (ERROR)");
                _eventStream.Publish(new MappedProviderCameraInfo(msg.RequesterId, msg.Info.Error));
            });
        Receive<DecryptedFile>(
            msg => msg.Info.IsOk,
            msg =>
            {
                _log.Info("Received Decrypted File");
                _eventStream.Publish(new MappedProviderCameraInfo(msg.RequesterId, MapCameras(msg.Info.Ok)));
            });
    }

    public static string Name => "ConfigurationProviderGARTEVOMapActor";

    public static Props CreateProps() => Props.Create<ConfigurationProviderGARTEVOMapActor>();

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

    /// <summary>
    /// One camera per exported camera, with the export's id. A connection string that is an
    /// absolute URI with user info ("rtsp://user:password@host/path") gives the URL without the
    /// user info, and the user name and password; any other connection string is taken as the URL.
    /// </summary>
    private static IEnumerable<CameraInfo> MapCameras(GARTEVOCameraExport export)
    {
        return (export.Cameras ?? []).Select(camera =>
        {
            if (Uri.TryCreate(camera.ConnectionString, UriKind.Absolute, out var uri) && uri.UserInfo.Length > 0)
            {
                var credentials = uri.UserInfo.Split(':', 2);
                var url = new UriBuilder(uri) { UserName = string.Empty, Password = string.Empty }.Uri.ToString();
                var password = credentials.Length > 1 ? Uri.UnescapeDataString(credentials[1]) : string.Empty;
                return new CameraInfo(camera.Id.ToString(), url, Uri.UnescapeDataString(credentials[0]), password.ToCharArray());
            }

            return new CameraInfo(camera.Id.ToString(), camera.ConnectionString, string.Empty, []);
        }).ToList();
    }
}
