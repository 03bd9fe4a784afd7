/*
 * Actor that polls the machine's drives and reports which ones appeared or disappeared. It starts
 * in Init and waits on the event stream for a MappedDeviceOperationMode whose outcome is Ok. It
 * then switches to Ready and starts a five-second periodic timer that sends ScanDrivesCommand to
 * itself. Each scan reads removable and fixed drives from IDrivesService, attaches a priority from
 * ArtifactPriorityOptions, and compares the result with the drives already known. Non-empty
 * DrivesFoundEvent and DrivesLostEvent messages go both to the event stream and to a child
 * notification actor. Drives are matched by name only, through DriveInfoPriority equality.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Akka.Actor;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Operation.DTOs;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.CloudProvider.DTOs;
using SelreDor.UI.Akka.Features.DrivesScanning.Services.Contract;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;

namespace SelreDor.UI.Akka.Features.DrivesScanning.Actors;

public sealed class DriveScannerActor : ReceiveActor, IWithTimers
{
    public const string NAME = nameof(DriveScannerActor);      

    private readonly EventStream _eventStream;
    private readonly IDrivesService _driveService;
    private readonly ILoggingAdapter _log;
    private readonly IActorRef _notifyActor;
    private readonly ArtifactPriorityOptions _packagePrioriryOptions;
    /// <summary>
    /// Drives reported as found and not yet reported as lost; it persists across scans and is the
    /// baseline each scan diffs against.
    /// </summary>
    private readonly HashSet<IDriveInfoPriority> _drivesIdentified;
    private readonly Type[] _topicsSubscribe = [typeof(MappedDeviceOperationMode)];
    public ITimerScheduler Timers { get; set; }

    public DriveScannerActor(INotificationActorFactory notifyActorFactory,
                             IDrivesService driveService,
                             IOptions<ArtifactPriorityOptions> packagePrioriryOptions)
    {
        _ = notifyActorFactory.ThrowIfNull(nameof(notifyActorFactory));
        _driveService = driveService.ThrowIfNull(nameof(driveService));
        _packagePrioriryOptions = packagePrioriryOptions.ThrowIfNull(nameof(packagePrioriryOptions)).Value;

        _log = Context.GetLogger();
        _eventStream = Context.System.EventStream;
        // The notification actor is created as a child of this actor under the name "NotifyActor".
        _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
        _drivesIdentified = new HashSet<IDriveInfoPriority>();

        // Sets the starting behaviour; until Init's handler runs, ScanDrivesCommand is not
        // handled.
        Become(Init);
    }

    public static Props CreateProps(INotificationActorFactory notifyActorFactory, IDrivesService driveService, IOptions<ArtifactPriorityOptions> packagePrioriryOptions)
    {
        return Props.Create<DriveScannerActor>(notifyActorFactory, driveService, packagePrioriryOptions);
    }

    /// <summary>
    /// Messages the current behaviour does not match, such as a failed operation mode or any
    /// operation mode once Ready, are only logged at debug level; base handling is not called.
    /// </summary>
    protected override void Unhandled(object message) => _log.Debug($"Message Unhandled {message.GetType().Name}");

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        Timers.CancelAll();
        _topicsSubscribe.ForEach(topic => _eventStream.Unsubscribe(Self, topic));

        base.PostStop();
    }

    public void Init()
    {
        // Only an Ok outcome matches; any other outcome falls through to Unhandled, so scanning
        // does not start.
        Receive<MappedDeviceOperationMode>(operationModeMapped => operationModeMapped.Outcome.IsOk,
                                           operationModeMapped =>
                                           {
                                               _drivesIdentified.Clear();
                                               // Ready replaces Init's handlers, so later
                                               // operation-mode events are no longer acted on.
                                               Become(Ready);
                                               // Akka fires the first tick after one interval, so
                                               // the first scan runs five seconds after the mode
                                               // event, then every five seconds.
                                               Timers.StartPeriodicTimer(key: "start", 
                                                                         msg: ScanDrivesCommand.Create(), 
                                                                         interval: TimeSpan.FromSeconds(5));
                                           });
    }

    public void Ready()
    {
        Receive<ScanDrivesCommand>(scanDrives =>
        {
            // Excludes drives that are not ready and the system drive: any drive whose name contains
            // "C:\", compared case-insensitively, or the root "/" off Windows.
            var drivesPriority = _driveService.GetRemovableDrives()
                                              .Concat(_driveService.GetFixedDrives())
                                              .Where(driveInfo => driveInfo.IsReady && !driveInfo.Name.Contains(@"C:\", StringComparison.OrdinalIgnoreCase) && driveInfo.Name != "/")
                                              .Select(driveInfo => DriveInfoPriority.Create(driveInfo, _packagePrioriryOptions.ObtainPriority(driveInfo.DriveType)))
                                              .GroupBy(driveInfoPriority => driveInfoPriority.DriveInfo)
                                              .Select(driveInfoPriorities => driveInfoPriorities.MinBy(driveInfoPriority => driveInfoPriority.Priority));

            // Materializing runs the lazy query once and removes duplicates by drive name.
            var drivesDetected = drivesPriority.ToHashSet();

            var newDrives = new HashSet<IDriveInfoPriority>();
            var lostDrives = new HashSet<IDriveInfoPriority>();

            // Add succeeds only for a name not yet known, so each drive is reported as found once
            // and becomes known in the same step.
            drivesDetected.ForEach(drivePriority =>
            {
                if (_drivesIdentified.Add(drivePriority))
                {
                    newDrives.Add(drivePriority);
                }
            });

            // Adding to drivesDetected acts as a membership test: it succeeds only for a known
            // drive absent from this scan. Example: known {D:, E:}, detected {E:, F:} gives found
            // {F:}, lost {D:}, and known becomes {E:, F:}.
            _drivesIdentified.ForEach(drivePriority =>
            {
                if (drivesDetected.Add(drivePriority))
                {
                    lostDrives.Add(drivePriority);
                    _drivesIdentified.Remove(drivePriority);
                }
            });

            DrivesFoundEvent drivesFound = DrivesFoundEvent.Create(newDrives);
            DrivesLostEvent drivesLost = DrivesLostEvent.Create(lostDrives);

            // Empty events are not sent, so quiet scans produce no messages.
            if (!drivesFound.IsEmpty)
            {
                _eventStream.Publish(drivesFound);
                _notifyActor.Tell(drivesFound);
            }

            if (!drivesLost.IsEmpty)
            {
                _eventStream.Publish(drivesLost);
                _notifyActor.Tell(drivesLost);
            }
        });
    }

    public interface IDriveInfoPriority
    {
        IDriveInfo DriveInfo { get; }
        Int32 Priority { get; }
    }

    /// <summary>
    /// Equality and hash code use only DriveInfo.Name, with an ordinal, case-sensitive comparison.
    /// A drive whose priority changes keeps its existing entry and is neither found nor lost again.
    /// </summary>
    public class DriveInfoPriority : IDriveInfoPriority
    {
        public DriveInfoPriority(IDriveInfo driveInfo, Int32 priority)
        {
            DriveInfo = driveInfo;
            Priority = priority;
        }

        public IDriveInfo DriveInfo { get; }
        public Int32 Priority { get; }
        public override Boolean Equals(object? obj)
        {
            return obj is IDriveInfoPriority driveInfoPriority && DriveInfo.Name.Equals(driveInfoPriority.DriveInfo.Name);
        }

        public override Int32 GetHashCode() => DriveInfo.Name.GetHashCode();

        public static IDriveInfoPriority Create(IDriveInfo driveInfo, Int32 priority) => new DriveInfoPriority(driveInfo, priority);
    }

    /// <summary>
    /// The found and lost events carry the sets built in that scan; TOPIC is each record's own
    /// type.
    /// </summary>
    public sealed record DrivesFoundEvent(HashSet<IDriveInfoPriority> DrivesInfoPriority)
    {
        public Boolean IsEmpty => DrivesInfoPriority.Count == 0;

        public static DrivesFoundEvent Create(HashSet<IDriveInfoPriority> drivesInfoPriority) => new(drivesInfoPriority);
        public static readonly Type TOPIC = typeof(DrivesFoundEvent);
    }

    public sealed record DrivesLostEvent(HashSet<IDriveInfoPriority> DrivesInfoPriority)
    {
        public Boolean IsEmpty => DrivesInfoPriority.Count == 0;

        public static DrivesLostEvent Create(HashSet<IDriveInfoPriority> drivesInfoPriority) => new(drivesInfoPriority);
        public static readonly Type TOPIC = typeof(DrivesLostEvent);
    }

    /// <summary>
    /// Carries no data; it is only the trigger sent to this actor by the periodic timer.
    /// </summary>
    public sealed record ScanDrivesCommand()
    {
        public static ScanDrivesCommand Create() => new();
    }
}
