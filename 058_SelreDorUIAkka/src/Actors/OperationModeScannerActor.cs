/*
 * Watches drives announced over distributed pub-sub for operation-mode description files. It sends
 * each newly seen file to its own validator child and reports availability changes to a
 * notification child. Each DrivesFound message triggers a rescan: modes on drives that vanished
 * are reported unavailable and dropped, files no longer found are forgotten, and new files are
 * sent for validation. Valid results come back as OperationModeValidated and are filed under their
 * directory's path root, but only while that root is still a tracked drive key.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK.Utils.Akka;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.ValueObject;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using ILogging = Ixdalin.Foundation.Akka.LogHandler.ILogging;

namespace SelreDor.UI.Akka.Actors;

public class OperationModeScannerActor : ReceiveActor
{
    public const string Name = "OperationModeScannerActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;

    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly INotificationActorFactory _notifyActorFactory;
    private readonly IFileScanningService _fileScanningService;
    private readonly OperationModeDescriptionOptions _operationModeDescriptionOptions;
    private readonly IActorRef _notifyActor;
    /// <summary>
    /// These topics are subscribed in PreStart and unsubscribed in PostStop, so DrivesFound reaches
    /// this actor through the mediator.
    /// </summary>
    private readonly string[] _topicsSubscribe = { "DrivesFound" };
    /// <summary>
    /// Files already handed to a validator, compared by FullName, so repeated scans do not validate
    /// the same file again. A file that drops out of a scan is removed here, and it is validated
    /// anew if it reappears.
    /// </summary>
    private readonly List<IFileInfo> _operationModesDetected = new();
    /// <summary>
    /// Keyed by drive name, with the validated modes found on that drive. A key stays present, even
    /// with an empty list, for as long as the drive is reported.
    /// </summary>
    private readonly IDictionary<string, List<OperationModeDetails>> _validatedOperationModes = new Dictionary<string, List<OperationModeDetails>>();

    public OperationModeScannerActor(
        IOptions<OperationModeDescriptionOptions> options,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService)
    {
        _actorFactory = actorFactory.ThrowIfNull();
        _notifyActorFactory = notifyActorFactory;
        _fileScanningService = fileScanningService.ThrowIfNull();
        _operationModeDescriptionOptions = options.Value.ThrowIfNull();
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _notifyActor = _notifyActorFactory.CreateActor("NotifyActor", Context);

        Become(Ready);
    }

    public static Props CreateProps(
        IOptions<OperationModeDescriptionOptions> options,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService) => Props.Create<OperationModeScannerActor>(
        options,
        actorFactory,
        notifyActorFactory,
        fileScanningService);

    protected override void Unhandled(object message)
    {
        _log.Debug($"{message.GetType().Name}", "Message Unhandled");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }

    private void Ready()
    {
        // Replays every currently validated mode to the notification actor as one
        // OperationModeAvailable each; nothing is sent when no mode is validated yet.
        Receive<CollectAvailableOperationModes>(msg =>
        {
            _log.Info(nameof(CollectAvailableOperationModes), "Operation Modes requested");
            _validatedOperationModes.SelectMany(x => x.Value).ForEach(op =>
            {
                _notifyActor.Tell(new OperationModeAvailable(op));
            });
        });

        Receive<DrivesFound>(msg =>
        {
            _log.Info(nameof(DrivesFound), $"{msg.Drives.Count()} Drives found");
            ScanOperationModes(msg);
        });

        // A failed validation is only logged and its validator child stopped. The file stays in
        // _operationModesDetected, so it is not retried until a scan misses it.
        Receive<OperationModeValidated>(msg => msg.Info.IsError, msg =>
        {
            _log.Error(nameof(OperationModeValidated),
                $"Operation Mode Invalid: {msg.OperationModeFile.FullName}, Cause: {msg.Info.Error.Message}");
            Context.Stop(Sender);
        });

        Receive<OperationModeValidated>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info(nameof(OperationModeValidated), $"Operation Mode Valid: {msg.OperationModeFile.FullName}");
            Context.Stop(Sender);
            // For a directory such as D:\modes\a the root is D:\. It must equal a drive name key
            // exactly, otherwise the result is discarded without notifying.
            var path = System.IO.Path.GetPathRoot(msg.Info.Ok.Directory);
            if (!_validatedOperationModes.ContainsKey(path)) return;
            _validatedOperationModes[path].Add(msg.Info.Ok);
            _notifyActor.Tell(new OperationModeAvailable(msg.Info.Ok));
        });
    }

    private void ScanOperationModes(DrivesFound message)
    {
        // Drives known here but absent from the new message are treated as lost: each of their
        // modes is reported unavailable before the key is removed.
        foreach (var scannedDrive in _validatedOperationModes.Keys
                     .Where(scannedDrive => !message.Drives.Any(drive => drive.Name.Equals(scannedDrive))))
        {
            foreach (var operationMode in _validatedOperationModes[scannedDrive])
            {
                _log.Debug($"operationMode {operationMode.DisplayName} got unavailable due to lost drive {scannedDrive}");
                _notifyActor.Tell(new OperationModeUnavailable(operationMode.DisplayName, operationMode.Version, operationMode.Directory));
            }
            _validatedOperationModes.Remove(scannedDrive);
        }

        // Registers newly reported drives with empty lists; AddDrive leaves existing keys and
        // their modes untouched.
        message.Drives.ForEach(drive => { AddDrive(drive.Name); });

        var filesFound = _fileScanningService.ScanFiles(_operationModeDescriptionOptions.Filename, message.Drives);

        // Forgets detected files missing from this scan so that FileDetected will validate them
        // again if they return.
        _operationModesDetected.RemoveAll(file => !filesFound.Any(x => x.FullName.Equals(file.FullName)));

        // With no files at all, every validated mode is reported unavailable and every list
        // emptied, but the drive keys are kept.
        if (!filesFound.Any())
        {
            foreach (var scannedDrive in _validatedOperationModes)
            {
                foreach (var operationMode in scannedDrive.Value)
                {
                    _log.Debug($"operation mode {operationMode.DisplayName} got unavailable due to no files found");
                    _notifyActor.Tell(new OperationModeUnavailable(operationMode.DisplayName, operationMode.Version, operationMode.Directory));
                }
                _validatedOperationModes[scannedDrive.Key] = new List<OperationModeDetails>();
            }

            _log.Debug($"No OperationModeDescription found");
            
            return;
        }
        
        // Drops validated modes whose directory is not the directory of any found file. The ToList
        // snapshot lets Remove change the list without disturbing the Where enumeration over it.
        _validatedOperationModes.Select(x => x.Value).ForEach(operationModes =>
        {
            operationModes.Where(operationMode =>
                !filesFound.Any(x => x.DirectoryName.Equals(operationMode.Directory))).ToList().ForEach(operationMode =>
            {
                _log.Debug($"operation mode {operationMode.DisplayName} got unavailable due to file not found");
                _notifyActor.Tell(new OperationModeUnavailable(operationMode.DisplayName, operationMode.Version, operationMode.Directory));
                operationModes.Remove(operationMode);
            });
        });
        
        // Every found file is passed on, but only files not yet in _operationModesDetected start a
        // validation.
        filesFound.ForEach(FileDetected);
    }

    /// <summary>
    /// Returns true only when the drive was not yet a key and has just been added with an empty
    /// list.
    /// </summary>
    private bool AddDrive(string drive)
    {
        if (_validatedOperationModes.ContainsKey(drive))
        {
            return false;
        }
        _validatedOperationModes.Add(drive, new List<OperationModeDetails>());
        return true;
    }
    
    private void FileDetected(IFileInfo file)
    {
        if (!_operationModesDetected.Any(x => x.FullName.Equals(file.FullName)))
        {
            // Each new file gets its own validator child, which the OperationModeValidated
            // handlers stop once it replies.
            var notify = _actorFactory.CreateActor(nameof(OperationModeValidatorActor), Context);
            _operationModesDetected.Add(file);
            // Retry count, backoff (seconds converted to a TimeSpan) and backoff growth factor
            // come from the options and are handed to the validator.
            var message = new ValidateOperationMode(file, _operationModeDescriptionOptions.MaximumRetryAttempts, TimeSpan.FromSeconds(_operationModeDescriptionOptions.BackoffTimeInSeconds), _operationModeDescriptionOptions.BackoffTimeIncreaseFactor);
            notify.Tell(message);
        }
    }
}
