/*
 * Bridges installation-domain messages and Scoop messages over Akka distributed publish-subscribe,
 * keeping no per-request state of its own. The actor subscribes to topics from both sides in
 * PreStart. Each handler builds the counterpart message with the same correlation id and publishes
 * it through the mediator instead of replying to Sender. Component-info and installed-components
 * requests go out to Scoop and come back as MappedComponentInfo or MappedComponentsInstalled
 * events. Installation commands are expanded by MapToScoopCommand into ordered Scoop steps and
 * sent on for execution mapping, and Scoop's answer is republished as a MappedCommand on
 * Topics.MAPPED_COMMAND.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;

using Ixdalin.Foundation.Akka.Commands;

using Ixdalin.Scoop.Akka.Extensions;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Events;
using Ixdalin.Scoop.Akka.Features.Commands;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;
using Ixdalin.Scoop.Akka.Features.Commands.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Commands.Messages.Events;
using Ixdalin.Scoop.Akka.Messages.Contract;
using Ixdalin.Scoop.Akka.Messages.Contract.Events;

using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

using CommandMessage = InstallationDomain.Akka.Features.Installation.Messages.Commands.MapCommand<InstallationDomain.Akka.Features.Installation.Messages.Commands.SelreDorCommand>;
using ComponentMessage = InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands.MapComponentInfo;
using SequenceMessage = InstallationDomain.Akka.Features.Installation.Messages.Commands.MapCommand<Ixdalin.Foundation.Akka.Commands.Sequence<InstallationDomain.Akka.Features.Installation.Messages.Commands.SelreDorCommand>>;

using MessageContract = InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Scoop.Actors
{
    /// <summary>
    /// All message handling is registered in the constructor's Receive table; for MappedAppInfo the
    /// predicates decide which of the two handlers runs, based on the outcome.
    /// </summary>
    public class ScoopInstallationDomainMapper
        : ReceiveActor
    {
        /// <summary>
        /// Used as the source name in the actor's log calls.
        /// </summary>
        public const string Name = nameof(ScoopInstallationDomainMapper);

        private readonly ILoggingAdapter _log;
        /// <summary>
        /// The cluster's distributed pub-sub mediator; every outgoing message is a Publish sent to
        /// it, so callers are answered by topic and correlation id, not by direct reply.
        /// </summary>
        private readonly IActorRef _mediator;
        /// <summary>
        /// Read by both PreStart and PostStop, so every topic subscribed here is also unsubscribed
        /// on stop.
        /// </summary>
        private readonly String[] _topicsSubscribeInstallationDomain;
        private readonly String[] _topicsSubscribeScoop;

        public ScoopInstallationDomainMapper()
        {
            // Request topics published by the installation-domain side.
            _topicsSubscribeInstallationDomain = new string[]
                                                 {
                                                     MapComponentInfo.TOPIC,
                                                     MapComponentsInstalled.TOPIC,
                                                     Topics.MAP_COMMAND, 
                                                     Topics.MAP_COMMAND
                                                 };
            // Answer topics published by the Scoop side in response to the requests this actor
            // forwards.
            _topicsSubscribeScoop = new String[]
                                    {
                                        MappedAppInfo.TOPIC,
                                        MappedAppsInstalled.TOPIC,
                                        MappedScoopExecutableCommands.TOPIC
                                    };

            _log = Context.GetLogger();
            // Fetched once in the constructor, so PreRestart, PreStart and PostStop can all use
            // it.
            _mediator = DistributedPubSub.Get(Context.System).Mediator;


            #region Commands from InstallationDomain.Akka

            // Forwards a component-info request to Scoop under the same correlation id; the answer
            // comes back later as MappedAppInfo on a subscribed topic.
            Receive<ComponentMessage>(msg =>
                                      {
                                          #region Logging-Statement

                                          _log.ReceiveMessageInfo(ScoopInstallationDomainMapper.Name, msg, Sender);

                                          #endregion Logging-Statement

                                          // Only the correlation id and component name are carried
                                          // over; the Scoop side looks the app up by that name.
                                          var command = new MapAppInfo(msg.CorrelationId, msg.ComponentName);

                                          _mediator.Tell(new Publish(MapAppInfo.TOPIC, command));
                                      });


            // Error outcomes are turned into a MappedComponentInfo that carries the error, so the
            // requester still gets an answer keyed by its correlation id.
            Receive<MappedAppInfo>(msg => msg.Outcome.IsError,
                                   msg =>
                                   {
                                       #region Logging-Statement

                                       _log.ReceiveMessageInfo(ScoopInstallationDomainMapper.Name, msg, Sender);

                                       #endregion Logging-Statement

                                       // The null-forgiving operator relies on the IsError
                                       // predicate above, so Error is expected to be set here.
                                       var outcomeErrorEvent
                                           = new MappedComponentInfo(msg.CorrelationId,
                                                                     msg.AppName,
                                                                     msg.Outcome.Error!);

                                       _mediator.Tell(new Publish(MappedComponentInfo.TOPIC, outcomeErrorEvent));
                                   });

            // Successful outcomes are reduced to the Name and Version of the Scoop app.
            Receive<MappedAppInfo>(msg => msg.Outcome.IsOk,
                                   msg =>
                                   {
                                       #region Logging-Statement

                                       _log.ReceiveMessageInfo(ScoopInstallationDomainMapper.Name, msg, Sender);

                                       #endregion Logging-Statement

                                       // msg.AppName becomes the component name of the event, and
                                       // Ok is dereferenced on the strength of the IsOk predicate.
                                       var outcomeOkEvent
                                           = new MappedComponentInfo(msg.CorrelationId,
                                                                     msg.AppName,
                                                                     component: new ComponentElement(Name: msg.Outcome.Ok!.Name,
                                                                                                     Version: msg.Outcome.Ok!.Version));

                                       _mediator.Tell(new Publish(MappedComponentInfo.TOPIC, outcomeOkEvent));
                                   });


            // Forwards the installed-components query to Scoop; the reply arrives as
            // MappedAppsInstalled.
            Receive<MapComponentsInstalled>(msg =>
                                            {
                                                #region Logging-Statement

                                                _log.ReceiveMessageInfo(ScoopInstallationDomainMapper.Name, msg, Sender);

                                                #endregion Logging-Statement

                                                var command = new MapAppsInstalled(msg.CorrelationId);

                                                _mediator.Tell(new Publish(MapAppsInstalled.TOPIC, command));
                                            });

            // Converts Scoop's installed-apps answer into the installation-domain shape and
            // publishes it under the original correlation id.
            Receive<MappedAppsInstalled>(msg =>
                                         {
                                             #region Logging-Statement

                                             _log.ReceiveMessageInfo(ScoopInstallationDomainMapper.Name, msg, Sender);

                                             #endregion Logging-Statement

                                             // Keys are kept as they are and each value is rebuilt
                                             // field by field; for example, an entry with key
                                             // "app" and value Name "app", Version "1.0", Owner
                                             // "main" becomes key "app" mapped to
                                             // ComponentDetails("app", "1.0", "main").
                                             var components = msg.Apps
                                                                 .ToDictionary(kvp => kvp.Key, kvp => new ComponentDetails(
                                                                                                                           kvp.Value
                                                                                                                              .Name,
                                                                                                                           kvp.Value
                                                                                                                              .Version,
                                                                                                                           kvp.Value
                                                                                                                              .Owner));

                                             var mappedComponentsInstalled
                                                 = new MappedComponentsInstalled(msg.CorrelationId,
                                                                                 components.AsReadOnly());

                                             _mediator.Tell(new Publish(MappedComponentsInstalled.TOPIC,
                                                                        mappedComponentsInstalled));
                                         });


            #endregion Commands from InstallationDomain.Akka


            #region Commands from Scoop.Akka

            // Handles a single installation command by expanding it into Scoop steps.
            Receive<CommandMessage>(msg =>
                                    {
                                        // A null command or an unknown command type yields an
                                        // empty list here.
                                        var commands = MapToScoopCommand(msg.Command);


                                        // With nothing to execute, there is no Scoop round trip;
                                        // the empty sequence is published straight to
                                        // Topics.MAPPED_COMMAND so the waiting caller is still
                                        // answered.
                                        if (!commands.Any())
                                        {
                                            var mappedCommand = new MappedCommand<Sequence<ComponentCommand>>(msg.CorrelationId,
                                                                                                              new Sequence<ComponentCommand>(Array
                                                                                                                                                 .Empty<
                                                                                                                                                     ComponentCommand
                                                                                                                                                 >()));

                                            _mediator.Tell(new Publish(Topics.MAPPED_COMMAND, mappedCommand));
                                        }
                                        else
                                        {
                                            // Non-empty expansions go to Scoop first; the final
                                            // MappedCommand is published only when
                                            // MappedScoopExecutableCommands comes back.
                                            var mapScoopExecutableCommands = new MapScoopExecutableCommands(msg.CorrelationId,
                                                                                                            commands);

                                            _mediator.Tell(new Publish(MapScoopExecutableCommands.TOPIC,
                                                                       mapScoopExecutableCommands));
                                        }
                                    });

            // Handles a sequence of installation commands with the same empty-or-forward logic as
            // the single-command handler.
            Receive<SequenceMessage>(msg =>
                                     {
                                         // SelectMany flattens the steps of all commands in order;
                                         // for example, Install A followed by Uninstall B gives
                                         // ShouldAppear A, Update A, Install A, Uninstall B,
                                         // RemoveBucket B.
                                         var commands = msg.Command.Messages.SelectMany(MapToScoopCommand);

                                         // The query is deferred, so Any() evaluates only as far
                                         // as the first produced step.
                                         if (!commands.Any())
                                         {
                                             var mappedCommand = new MappedCommand<Sequence<ComponentCommand>>(msg.CorrelationId,
                                                                                                               new Sequence<ComponentCommand>(Array
                                                                                                                                                  .Empty<
                                                                                                                                                      ComponentCommand
                                                                                                                                                  >()));

                                             _mediator.Tell(new Publish(Topics.MAPPED_COMMAND, mappedCommand));
                                         }
                                         else
                                         {
                                             var mapScoopExecutableCommands = new MapScoopExecutableCommands(msg.CorrelationId,
                                                                                                             commands);

                                             _mediator.Tell(new Publish(MapScoopExecutableCommands.TOPIC,
                                                                        mapScoopExecutableCommands));
                                         }
                                     });
            

            // Completes the round trip: Scoop's executable commands are converted to
            // ComponentCommand and published as the answer to the original request.
            Receive<MappedScoopExecutableCommands>(msg =>
                                                   {
                                                       // Each entry keeps its Value, Arguments and
                                                       // ComponentName, and the Select preserves the order
                                                       // Scoop returned.
                                                       var commands = new Sequence<ComponentCommand>(msg.Commands
                                                                                                        .Select(command => new ComponentCommand(command
                                                                                                                                                    .Value,
                                                                                                                                                command
                                                                                                                                                    .Arguments,
                                                                                                                                                command
                                                                                                                                                    .ComponentName)));

                                                       // The correlation id is the one Scoop echoed back,
                                                       // which ties this answer to the original
                                                       // CommandMessage or SequenceMessage.
                                                       var mappedCommand = new MappedCommand<Sequence<ComponentCommand>>(msg.CorrelationId,
                                                                                                                         commands);

                                                       _mediator.Tell(new Publish(Topics.MAPPED_COMMAND, mappedCommand));
                                                   });


            #endregion Commands from Scoop.Akka
        }

        public static Props CreateProps()
        {
            // The expression form of Props.Create builds a fresh actor with this parameterless
            // constructor on each creation or restart.
            return Props.Create(() => new ScoopInstallationDomainMapper());
        }

        /// <summary>
        /// Runs when a handler throws. Only the two command messages get a substitute reply here;
        /// failures while handling other messages publish nothing.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            //just start with a sequence of empty commands to not leave the calling actor hanging!! 
            if (message is CommandMessage command)
            {
                // Publishes the same empty-sequence answer as the no-steps path in the handlers,
                // under the failed message's correlation id.
                var mappedCommand = new MappedCommand<Sequence<ComponentCommand>>(command.CorrelationId,
                                                                                  new Sequence<ComponentCommand>(Array
                                                                                                                     .Empty<ComponentCommand>()));
                _mediator.Tell(new Publish(Topics.MAPPED_COMMAND, mappedCommand));
            }

            if (message is SequenceMessage sequence)
            {
                var mappedCommand = new MappedCommand<Sequence<ComponentCommand>>(sequence.CorrelationId,
                                                                                  new Sequence<ComponentCommand>(Array
                                                                                                                     .Empty<ComponentCommand>()));
                _mediator.Tell(new Publish(Topics.MAPPED_COMMAND, mappedCommand));
            }


            // Akka's default PreRestart stops child actors and calls PostStop, so the old instance
            // unsubscribes; the new instance subscribes again in PreStart.
            base.PreRestart(cause, message);
        }

        /// <summary>
        /// Subscribes this actor to every topic on both sides; Subscribe is sent asynchronously,
        /// and no acknowledgement is waited for here.
        /// </summary>
        protected override void PreStart()
        {
            _topicsSubscribeInstallationDomain.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            _topicsSubscribeScoop.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            // Mirrors PreStart so that a stopped or restarting instance leaves no subscriptions
            // with the mediator.
            _topicsSubscribeInstallationDomain.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            _topicsSubscribeScoop.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        /// <summary>
        /// Expands one installation command into an ordered list of Scoop steps, each tagged with
        /// the component name so results can be attributed. Order matters because the steps are
        /// executed as a sequence.
        /// </summary>
        private IEnumerable<ScoopCommand> MapToScoopCommand(SelreDorCommand? command)
        {
            // Null commands give an empty result, which the callers treat as "nothing to execute"
            // and answer at once.
            if (command == null)
                return Array.Empty<ScoopCommand>();

            var commands = new List<ScoopCommand>();

            // Every case below except Uninstall starts with a step that prepares the component
            // before the action itself: ShouldAppear, or AddBucket in the case of Reinstall.
            switch (command.Command)
            {
                // Uninstall removes the component, then removes the bucket named by
                // MetadataRepository.
                case SelreDorCommandType.Uninstall:
                {
                    var uninstall = new ScoopCommand(ScoopCommandType.Uninstall,
                                                     new[] { command.ComponentName },
                                                     command.ComponentName);

                    var removeBucket = new ScoopCommand(ScoopCommandType.RemoveBucket,
                                                        new[] { command.MetadataRepository },
                                                        command.ComponentName);

                    commands.Add(uninstall);
                    commands.Add(removeBucket);

                    break;
                }
                // Reinstall adds the bucket named by MetadataRepository, then runs Update, with no
                // repeated install step.
                case SelreDorCommandType.Reinstall:
                {
                    var addBucket = new ScoopCommand(ScoopCommandType.AddBucket,
                                                     new[] { command.MetadataRepository },
                                                     command.ComponentName);

                    // This overload passes no argument array, only the type and the component name
                    // used for attribution.
                    var update = new ScoopCommand(ScoopCommandType.Update,
                                                  command.ComponentName);

                    commands.Add(addBucket);
                    commands.Add(update);

                    break;
                }
                // Install checks that the component shows up, refreshes with Update, then installs
                // it by name.
                case SelreDorCommandType.Install:
                {
                    var shouldAppear = new ScoopCommand(ScoopCommandType.ShouldAppear,
                                                        new[] { command.ComponentName },
                                                        command.ComponentName);

                    var update = new ScoopCommand(ScoopCommandType.Update,
                                                  command.ComponentName);

                    var install = new ScoopCommand(ScoopCommandType.Install,
                                                   new[] { command.ComponentName },
                                                   command.ComponentName);

                    commands.Add(shouldAppear);
                    commands.Add(update);
                    commands.Add(install);

                    break;
                }
                // Upgrade follows the same three-step pattern as Install, with Upgrade as the
                // final action.
                case SelreDorCommandType.Upgrade:
                {
                    var shouldAppear = new ScoopCommand(ScoopCommandType.ShouldAppear,
                                                        new[] { command.ComponentName },
                                                        command.ComponentName);

                    var update = new ScoopCommand(ScoopCommandType.Update,
                                                  command.ComponentName);

                    var upgrade = new ScoopCommand(ScoopCommandType.Upgrade,
                                                   new[] { command.ComponentName },
                                                   command.ComponentName);

                    commands.Add(shouldAppear);
                    commands.Add(update);
                    commands.Add(upgrade);
                    break;
                }
                // Rollback checks that the component shows up, then resets the app; there is no
                // Update step here.
                case SelreDorCommandType.Rollback:
                {
                    var shouldAppear = new ScoopCommand(ScoopCommandType.ShouldAppear,
                                                        new[] { command.ComponentName },
                                                        command.ComponentName);

                    var resetApp = new ScoopCommand(ScoopCommandType.ResetApp,
                                                    new[] { command.ComponentName },
                                                    command.ComponentName);

                    commands.Add(shouldAppear);
                    commands.Add(resetApp);

                    break;
                }

                // Unrecognised command types produce no steps, which leads to the immediate empty
                // reply in the handlers.
                default:
                    break;
            }

            // Returns between zero and three steps per command, depending on its type.
            return commands;
        }
    }
}
