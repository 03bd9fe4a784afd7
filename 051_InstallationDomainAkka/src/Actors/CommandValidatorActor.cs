/*
 * Checks an install or update command against the component's manifest before it is accepted, and
 * answers the original sender with a ValidatedCommand. In Ready it takes a ValidateCommand, keeps
 * the sender and the command, switches to WaitingForAppInfo and publishes a MapComponentInfo
 * tagged with this actor's fixed requester id. The matching MappedComponentInfo supplies the
 * installed version, while the manifest's Version and Reboot values come from a blocking Ask to
 * the ComponentInfo actor. An install of a component that already has a version becomes an update,
 * and an update is rejected unless the manifest version is newer. Only one command is validated at
 * a time.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;
using SharedDomain.Messages.Queries;
using SharedDomain.Messages.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Commands = InstallationDomain.Akka.Messages.Commands;

namespace InstallationDomain.Akka.Actors
{
    public class CommandValidatorActor : ReceiveActor
    {
        #region Constructs

        public const string Name = "CommandValidatorActor";
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Created once per actor, so any reply carrying this id belongs to this validator; the
        /// guard in WaitingForAppInfo ignores replies meant for other requesters on the shared
        /// topic.
        /// </summary>
        private readonly Guid _requesterId;
        private readonly IEnumerable<string> _topicsSubscribe = new List<string> { "MappedComponentInfo" };
        /// <summary>
        /// Holds the sender of the current ValidateCommand, because Sender refers to a different
        /// actor by the time the reply arrives.
        /// </summary>
        private IActorRef _sender;

        /// <summary>
        /// Time limit for each Ask made in GetComponentInfo.
        /// </summary>
        private TimeSpan _timeout;
        private SelreDorCommand _sysCommand;
        private ActorSelection _infoActor;
        private string _currentVersion;

        public CommandValidatorActor()
        {
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _requesterId = Guid.NewGuid();
            _timeout = TimeSpan.FromSeconds(10);
            
            Become(Ready);
        }

        public static Props CreateProps()
        {
            return Props.Create<CommandValidatorActor>();
        }

        protected override void Unhandled(object message)
        {
            this._log.Debug(message.GetType().Name, "Message Unhandle");
        }

        #endregion Constructs
        
        #region Life Cycle

        protected override void PreStart()
        {
            _log.Debug("Started.");

            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        #endregion Life Cycle

        #region Receipt

        private void Ready()
        {
            Receive<Commands.ValidateCommand>(msg =>
            {
                _log.Info(nameof(Commands.ValidateCommand), $"Component: {msg.Command.ComponentName}");
                
                // Become takes effect from the next message, so the rest of this handler still
                // runs; until a reply arrives, further ValidateCommand messages reach Unhandled
                // and are only logged.
                this.Become(this.WaitingForAppInfo);
                _sender = Sender;
                _sysCommand = msg.Command;
                // Cleared for each command; it is set from the reply only when the command is or
                // becomes an update.
                _currentVersion = string.Empty;

                _mediator.Tell(new Publish("MapComponentInfo", new MapComponentInfo(_requesterId, _sysCommand.ComponentName)));
            });
        }

        private void WaitingForAppInfo()
        {
            // Replies whose RequestorId differs from this actor's id fall through to Unhandled.
            Receive<MappedComponentInfo>(msg => msg.RequestorId.Equals(_requesterId), msg =>
            {
                _log.Info(nameof(MappedComponentInfo), $"Component: {_sysCommand.ComponentName}");
                var version = GetManifestValue(_sysCommand.ComponentName, "Version");
                // A failed lookup or a missing Version key yields null here, and the command is
                // rejected as METADATA_INVALID.
                if (version is null)
                {
                    _log.Warning($"Error on manifest from component: {_sysCommand.ComponentName}");

                    _sender.Tell(new ValidatedCommand(new InvalidCommand(InvalidCommandCode.METADATA_INVALID)));
                    this.Become(Ready);
                    return;
                }
                
                var reboot = GetManifestValue(_sysCommand.ComponentName, "Reboot");
                // The command's Reboot flag is replaced only when the manifest value parses as a
                // boolean, such as "true" or "False"; otherwise the command keeps its own value.
                if (reboot is not null && bool.TryParse(reboot, out var rebootValue))
                {
                    _sysCommand = _sysCommand with { Reboot = rebootValue };
                }

                if (_sysCommand.Command.Equals(CommandType.install))
                {
                    // A non-blank installed version means the component is already present, so the
                    // install is turned into an update that carries that version.
                    if (!string.IsNullOrWhiteSpace(msg.Info.Ok.Version))
                    {
                        _log.Info($"Switch to Update command for component: {_sysCommand.ComponentName}");
                        _currentVersion = msg.Info.Ok.Version;
                        _sysCommand = _sysCommand with { Command = CommandType.update, CurrentVersion = _currentVersion};
                    }
                }
                else if (_sysCommand.Command.Equals(CommandType.update))
                {
                    _currentVersion = msg.Info.Ok.Version;
                }

                // Rejects the update when the manifest version is not newer. For example, manifest
                // "2.1" against current "2.1.0" compares as 0 and gives ALREADY_UPDATED, while
                // "2.10" against "2.9" gives 1 and passes.
                if (_sysCommand.Command.Equals(CommandType.update) && CompareVersions(version, _currentVersion) <= 0)
                {
                    _log.Warning($"Component: - {_sysCommand.ComponentName}, Current Version: - {_currentVersion}, Manifest Version: - {version}.");

                    _sender.Tell(new ValidatedCommand(new InvalidCommand(InvalidCommandCode.ALREADY_UPDATED)));
                    this.Become(Ready);
                    return;
                }

                // Returns to Ready before replying, so the validator accepts the next command.
                this.Become(Ready);
                _sender.Tell(new ValidatedCommand(new ValidCommand(_sysCommand)));
            });
        }

        #endregion Receipt

        /// <summary>
        /// Returns null when the lookup fails or when the key is absent, and logs the reason at
        /// Info level in each case.
        /// </summary>
        private string GetManifestValue(string componentName, string key)
        {
            var result = GetComponentInfo(componentName, new[] { key });
            if (result.IsError)
            {
                _log.Info($"{_sysCommand.Command} - {componentName} - {result.Error}");
            }

            var content = GetManifestKeyValue(result, key);
            if (content.IsNone)
            {
                _log.Info($"{_sysCommand.Command} - {componentName} - Application key does not exist: {key}");
            }

            return content.ValueOrDefault();
        }

        private Opt<string> GetManifestKeyValue(Result<ReadOnlyDictionary<string, object>, Exception> result, string key)
        {
            if (result.IsError)
            {
                return Opt.None<string>();
            }

            var content = result.Ok;
            if (!content.TryGetValue(key, out var value))
            {
                return Opt.None<string>();
            }

            // A string value is returned as is and a string array yields its first element; an
            // empty array or a value of any other type yields no value.
            return value switch
            {
                string _ => value as string,
                string[] list => list.Length == 0
                    ? Opt.None<string>()
                    : Opt.Some<string>(list.First()),
                _ => Opt.None<string>()
            };
        }

        /// <summary>
        /// The selection is resolved on first use and then reused. GetResult makes the Ask
        /// synchronous on the actor's thread; an info actor that does not answer in time counts as an error.
        /// </summary>
        private Result<ReadOnlyDictionary<string, object>, Exception> GetComponentInfo(string componentName, IEnumerable<string> keys)
        {
            _infoActor ??= Context.System.ActorSelection($"akka://{Context.System.Name}/user/ComponentInfo");
            try
            {
                return _infoActor.Ask<Result<ReadOnlyDictionary<string, object>, Exception>>(new GetComponentInfo(componentName, keys), _timeout).GetAwaiter().GetResult();
            }
            catch (AskTimeoutException ex)
            {
                return Result.Error<ReadOnlyDictionary<string, object>, Exception>(ex);
            }
        }

        /// <summary>
        /// Compares the dot-separated segments as integers from left to right, counting a missing
        /// segment as 0, and returns -1, 0 or 1 at the first difference. For example, "1.4" against
        /// "1.4.2" compares 0 with 2 at the third segment and returns -1.
        /// </summary>
        private int CompareVersions(string versionA, string versionB) 
        {
            string[] versionAComponents = versionA.Split(".");
            string[] versionBComponents = versionB.Split(".");
            int maxLength = Math.Max(versionAComponents.Length, versionBComponents.Length);

            for (int i = 0; i < maxLength; i++)
            {
                int componentA = (i < versionAComponents.Length) ? Convert.ToInt32(versionAComponents[i]) : 0;
                int componentB = (i < versionBComponents.Length) ? Convert.ToInt32(versionBComponents[i]) : 0;

                if (componentA < componentB)
                {
                    return -1;
                }
                else if (componentA > componentB)
                {
                    return 1;
                }
            }

            return 0;
        }

        private string GetCurrentVersion(ReadOnlyDictionary<string, object> content)
        {
            var version = "";
            foreach(var key in content.Keys)
            {
                if (key.Equals(_sysCommand.ComponentName, StringComparison.OrdinalIgnoreCase))
                {
                    version = content[key].ToString();
                }
            }
            return version.Split("*")[1].Replace("(", "").Replace(")","");
        }
    }
}
