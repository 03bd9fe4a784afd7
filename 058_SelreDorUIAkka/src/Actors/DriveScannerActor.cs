/*
 * Polls the machine's drives once a second and reports changes. PreStart schedules a ScanDrives to
 * itself every second, and PostStop cancels that schedule. Each scan gathers removable, network
 * and fixed drives that are ready and not C:\, and compares them by name with the previous scan.
 * It tells a notification actor about new and lost drives. It then stores the scan and publishes
 * the full list to the DrivesFound topic through distributed pub-sub.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.Services.Contract;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Actors
{
    public class DriveScannerActor : ReceiveActor
    {
        public const string Name = nameof(DriveScannerActor);

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly INotificationActorFactory _notifyActorFactory;
        private readonly IDrivesService _driveService;
        private readonly IActorRef _notifyActor;

        /// <summary>
        /// Drives seen in the last scan; it starts empty, so the first scan reports every detected
        /// drive as new.
        /// </summary>
        private IEnumerable<IDriveInfo> _drivesIdentified;
        /// <summary>
        /// Handle to the repeating ScanDrives timer, kept so PostStop can cancel it.
        /// </summary>
        private ICancelable _scanDrivesScheduler;

        public DriveScannerActor(
          INotificationActorFactory notifyActorFactory,
          IDrivesService driveService)
        {
            _notifyActorFactory = notifyActorFactory.ThrowIfNull(nameof(notifyActorFactory));
            _driveService = driveService.ThrowIfNull(nameof(driveService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            _notifyActor = _notifyActorFactory.CreateActor("NotifyActor", Context);
            _drivesIdentified = new List<IDriveInfo>();

            Become(Ready);
        }

        public static Props CreateProps(
          INotificationActorFactory notifyActorFactory,
          IDrivesService driveService)
          => Props.Create<DriveScannerActor>(notifyActorFactory, driveService);

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            _scanDrivesScheduler = CreateSchedulerToScanForNewDrives();
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            _scanDrivesScheduler.CancelIfNotNull();
            base.PostStop();
        }

        public void Ready()
        {
            Receive<ScanDrives>(msg =>
            {
                var drivesDetected =
                _driveService.GetRemovableDrives()
                    .Concat(_driveService.GetNetworkDrives())
                    .Concat(_driveService.GetFixedDrives())
                    .Where(d => d.IsReady && !d.Name.Contains(@"C:\", StringComparison.OrdinalIgnoreCase));

                var newDrives = new List<IDriveInfo>();
                drivesDetected.ForEach(drive =>
                {
                    // Names are compared case-insensitively, so D:\ and d:\ count as the same
                    // drive.
                    if (!_drivesIdentified.Any(d => d.Name.Equals(drive.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        newDrives.Add(drive);
                    }
                });

                var lostDrives = new List<IDriveInfo>();
                _drivesIdentified.ForEach(drive =>
                {
                    if (!drivesDetected.Any(d => d.Name.Equals(drive.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        lostDrives.Add(drive);
                    }
                });

                // Example: if the last scan had D:\ and E:\ and this one has E:\ and F:\, this
                // sends DrivesFound with F:\ and DrivesLost with D:\. Nothing is sent when a list
                // is empty.
                if (newDrives.Any())
                {
                    var t = new DrivesFound(newDrives);
                    _notifyActor.Tell(t);
                }

                if (lostDrives.Any())
                {
                    var t = new DrivesLost(lostDrives);
                    _notifyActor.Tell(t);
                }

                _drivesIdentified = drivesDetected.ToList();
                var m = new DrivesFound(_drivesIdentified);
                // Published on every scan, changed or not, so subscribers get the whole current
                // list rather than only the differences.
                _mediator.Tell(new Publish(nameof(DrivesFound), m));
            });
        }

        /// <summary>
        /// The first ScanDrives arrives after one second, then one every second; NoSender because
        /// no reply is expected.
        /// </summary>
        private ICancelable CreateSchedulerToScanForNewDrives()
          => Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), Self, new ScanDrives(), ActorRefs.NoSender);
    }
}
