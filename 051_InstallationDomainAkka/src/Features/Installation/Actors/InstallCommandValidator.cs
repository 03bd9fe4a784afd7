/*
 * Validates one install command by asking, over distributed pub-sub, for the component's currently
 * mapped info and replying to the requester with InstallCommandValidated. The actor starts in
 * Ready. A ValidateInstallCommand stores the requester, correlation id and command, publishes
 * MapComponentInfo and switches to WaitingForAppInfo, which accepts only the MappedComponentInfo
 * whose correlation id and component name match. An install for a component that already reports a
 * version is rewritten as an update carrying that version. An update whose target is not newer
 * than the current version is answered ALREADY_INSTALLED; any other command is answered VALID. If
 * handling the reply throws, PreRestart sends METADATA_INVALID to the stored requester.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

namespace InstallationDomain.Akka.Features.Installation.Actors
{
    public class InstallCommandValidator : ReceiveActor
    {
        public const string Name = nameof(InstallCommandValidator);

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Per-request state, overwritten by each ValidateInstallCommand; WaitingForAppInfo has no
        /// handler for a new command, so only one command is in flight at a time.
        /// </summary>
        private IActorRef _sender;
        private Guid _operationId;
        private SelreDorCommand _sysCommand;
        private string _currentVersion;

        /// <summary>
        /// Only the reply topic is subscribed; PreStart subscribes and PostStop unsubscribes.
        /// </summary>
        private readonly string[] _topicsSubscribe =
        [
            MappedComponentInfo.TOPIC
        ];

        public InstallCommandValidator()
        {
            _log = Logging.GetLogger(Context);
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Become(Ready);
        }

        public static Props CreateProps()
             => Props.Create<InstallCommandValidator>();

        /// <summary>
        /// Runs when handling a message threw, for example a version part that Convert.ToInt32
        /// cannot parse; the requester still gets a METADATA_INVALID answer built from the stored
        /// command.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            if (message is MappedComponentInfo msg)
            {
                var errorResponse = new InstallCommandValidated(
                                            msg.CorrelationId,
                                            msg.ComponentName,
                                            _sysCommand,
                                            SelreDorCommandStatus.METADATA_INVALID);

                _sender.Tell(errorResponse);
            }

            base.PreRestart(cause, message);
        }

        protected override void PreStart()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        private void Ready()
        {
            Receive<ValidateInstallCommand>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                Become(WaitingForAppInfo);

                _sender = Sender;
                _operationId = msg.CorrelationId;
                _sysCommand = msg.Command;
                // Cleared so that a value left over from an earlier request is never compared.
                _currentVersion = string.Empty;

                var mapComponentInfo = new MapComponentInfo(_operationId, _sysCommand.ComponentName);

                _mediator.Tell(new Publish(MapComponentInfo.TOPIC, mapComponentInfo));
            });
        }

        private void WaitingForAppInfo()
        {
            // Every subscriber on the topic receives every reply, so the predicate keeps only the
            // reply for this request; others go unhandled.
            Receive<MappedComponentInfo>(
                msg => msg.CorrelationId.Equals(_operationId) && msg.ComponentName.Equals(_sysCommand.ComponentName),
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    _currentVersion = msg.Outcome.Ok.Version;

                    // Example: an install of 2.0 where the component reports "1.5" becomes an
                    // update with CurrentVersion "1.5", and the check below then applies to it.
                    if (IsAlreadyInstalled(msg.Outcome.Ok.Version))
                    {
                        _log.Debug("Switch to Update");

                        _sysCommand = _sysCommand with
                        {
                            Command = SelreDorCommandType.update,
                            CurrentVersion = _currentVersion
                        };
                    }

                    // Example: an update to "1.5" against a current "1.5.0" compares as 0, so the
                    // reply is ALREADY_INSTALLED.
                    if (IsAlreadyUpdated())
                    {
                        _log.Warning("Component: - {ComponentName}, Current Version: - {_currentVersion}, Manifest Version: - {versionManifest}.", _sysCommand.ComponentName, _currentVersion, _sysCommand.ComponentVersion);

                        var alreadyInstalled = new InstallCommandValidated(msg.CorrelationId, msg.ComponentName, _sysCommand, SelreDorCommandStatus.ALREADY_INSTALLED);

                        _sender.Tell(alreadyInstalled);

                        Become(Ready);
                        return;
                    }

                    // Returns to Ready before replying, so the next command can be accepted.
                    Become(Ready);

                    var response = new InstallCommandValidated(msg.CorrelationId, msg.ComponentName, _sysCommand, SelreDorCommandStatus.VALID);

                    _sender.Tell(response);
                });
        }

        /// <summary>
        /// True for an install when the component already reports a non-blank version.
        /// </summary>
        private bool IsAlreadyInstalled(string version)
        {
            return _sysCommand.Command.Equals(SelreDorCommandType.install) &&
                    !string.IsNullOrWhiteSpace(version);
        }

        /// <summary>
        /// True for an update whose target version is equal to or older than the current version.
        /// </summary>
        private bool IsAlreadyUpdated()
        {
            return _sysCommand.Command.Equals(SelreDorCommandType.update) &&
                    CompareVersions(_sysCommand.ComponentVersion, _currentVersion) <= 0;
        }

        /// <summary>
        /// Splits on dots and compares the parts numerically from left to right, treating missing
        /// parts as 0. For example, "1.10" against "1.9" gives 1 because 10 &gt; 9, and "2" against
        /// "2.0.0" gives 0. Each part goes through Convert.ToInt32, so an empty or non-numeric part
        /// throws.
        /// </summary>
        private int CompareVersions(string versionA, string versionB)
        {
            var partesA = versionA.Split('.');
            var partesB = versionB.Split('.');

            int maxLength = Math.Max(partesA.Length, partesB.Length);

            for (int i = 0; i < maxLength; i++)
            {
                int numA = i < partesA.Length ? Convert.ToInt32(partesA[i]) : 0;
                int numB = i < partesB.Length ? Convert.ToInt32(partesB[i]) : 0;

                if (numA < numB) return -1; // versionA < versionB
                if (numA > numB) return 1;  // versionA > versionB
            }

            return 0;
        }

    }
}
