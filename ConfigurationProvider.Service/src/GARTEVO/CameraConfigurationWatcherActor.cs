using Akka.Actor;
using Akka.Event;
using ConfigurationProvider.Akka.Message.Events;

namespace ConfigurationProvider.Akka.GARTEVO.Actors;

/// <summary>
/// Watches the camera export file and publishes CameraConfigurationChanged, with a new requester
/// id, each time it is created, written or renamed into place.
/// </summary>
public sealed class CameraConfigurationWatcherActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    private readonly string _fullPath;
    private readonly bool _isEncrypted;
    private FileSystemWatcher _watcher;

    public CameraConfigurationWatcherActor(string fullPath, bool isEncrypted)
    {
        (_fullPath, _isEncrypted) = (Path.GetFullPath(fullPath), isEncrypted);

        Receive<FileSystemEventArgs>(msg =>
        {
            _log.Info($"Camera export {msg.ChangeType} - {_fullPath}");
            // Each event gets a new Guid. One save that raises several events publishes several
            // changes, each with its own requester id.
            Context.System.EventStream.Publish(new CameraConfigurationChanged(Guid.NewGuid(), _fullPath, _isEncrypted));
        });
    }

    public static string Name => "CameraConfigurationWatcherActor";

    public static Props CreateProps(string fullPath, bool isEncrypted) =>
        Props.Create(() => new CameraConfigurationWatcherActor(fullPath, isEncrypted));

    protected override void PreStart()
    {
        var folder = Path.GetDirectoryName(_fullPath)!;
        // FileSystemWatcher throws on a folder that does not exist, so the folder is created
        // first.
        Directory.CreateDirectory(folder);
        // Self is copied to a local because the watcher raises its events on other threads,
        // outside the actor's context.
        var self = Self;
        _watcher = new FileSystemWatcher(folder, Path.GetFileName(_fullPath));
        _watcher.Created += (_, e) => self.Tell(e);
        _watcher.Changed += (_, e) => self.Tell(e);
        _watcher.Renamed += (_, e) => self.Tell(e);
        _watcher.EnableRaisingEvents = true;
        _log.Debug($"started, watching {_fullPath}");
    }

    protected override void PostStop()
    {
        // The watcher is null when PreStart failed before creating it.
        _watcher?.Dispose();
        _log.Debug("stopped.");
    }
}
