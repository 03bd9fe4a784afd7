/*
 * Checks the signature of every file in a directory. It starts one child signature-validation
 * actor per file and gathers their replies. A ValidateFilesIntegrity request resets the collected
 * state, switches to Validating and sends each file, together with a certificate from the Root
 * store, to a new child; files ending in PackageDisplayInfo.json are skipped. Each
 * SignatureValidated reply stops its child and records a path-to-validity entry. When the number
 * of entries reaches the number of requests sent, the map is published as ValidatedFilesIntegrity
 * and the actor returns to Ready.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Security;
using Ixdalin.Security.Akka;
using Ixdalin.Security.Akka.Actors;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Hash;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka.Actors
{
    /// <summary>
    /// Integrity Actor
    /// </summary>
    public class IntegrityActor : ReceiveActor
    {
        public const string Name = "IntegrityActor";
        
        private readonly IInstallationActorFactory _actorFactory;
        private readonly IDirectory _directoryAccess;
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Holds one entry per ValidateSignature sent. Only its count is used, compared with
        /// _results to detect completion.
        /// </summary>
        private readonly IList<Guid> _requests;
        /// <summary>
        /// Keyed by file path, so a second reply for the same path is ignored and does not move
        /// completion forward.
        /// </summary>
        private readonly IDictionary<string, bool> _results;
        private readonly SecurityOptions _options;

        /// <summary>
        /// Requester of the request in progress; every published result is addressed to it.
        /// </summary>
        private Guid _requesterId;

        private readonly IEnumerable<string> _topicsSubscribe = new List<string>()
        {
            nameof(ValidateFilesIntegrity)
        };

        public IntegrityActor(IOptionsMonitor<SecurityOptions> options, IInstallationActorFactory actorFactory, IDirectory directoryAccess)
        {
            _actorFactory = actorFactory;
            _directoryAccess = directoryAccess;
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _requests = new List<Guid>();
            _results = new Dictionary<string, bool>();
            _options = options.ThrowIfNull(nameof(options)).CurrentValue;
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            Become(Ready);
        }

        public static Props CreateProps(IOptionsMonitor<SecurityOptions> options, IInstallationActorFactory actorFactory, IDirectory directoryAccess) =>
            Props.Create(() => new IntegrityActor(options, actorFactory, directoryAccess));

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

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

        /// <summary>
        /// Only a failure while handling ValidateFilesIntegrity publishes a result carrying the
        /// exception, so the requester still gets an answer. The restarted instance runs its
        /// constructor again and starts in Ready with empty state.
        /// </summary>
        protected override void PreRestart(Exception reason, object message)
        {
            if (message is ValidateFilesIntegrity msg)
            {
                ValidatedFilesIntegrity notification = new ValidatedFilesIntegrity(msg.RequesterId, reason);
                _mediator.Tell(new Publish(nameof(ValidatedFilesIntegrity), notification, false));
            }

            base.PreRestart(reason, message);
        }

        private void Ready()
        {
            Receive<ValidateFilesIntegrity>(msg =>
            {
                _log.Info(nameof(ValidateFilesIntegrity), $"RequesterId: {msg.RequesterId} - Directory: {msg.Directory}");
                HandleValidateFilesIntegrity(msg);
            });
        }

        private void Validating()
        {
            Receive<SignatureValidated>(msg =>
            {
                _log.Info(nameof(SignatureValidated), $"RequesterId: {msg.RequesterId} - IsValidSignature: {msg.IsValid}");
                HandleValidatedSignature(msg);
            });
        }

        private void HandleValidateFilesIntegrity(ValidateFilesIntegrity msg)
        {
            // Clearing before the fan-out stops counts left from an earlier request from
            // completing this one.
            _requests.Clear();
            _results.Clear();
            _requesterId = msg.RequesterId;
            // From here on, ValidateFilesIntegrity is no longer handled until the actor becomes
            // Ready again.
            Become(Validating);
            IEnumerable<string> files = _directoryAccess.GetFiles(msg.Directory).Where(file => !file.EndsWith("PackageDisplayInfo.json"));

            foreach (string file in files)
            {
                IActorRef actor = _actorFactory.CreateActor(nameof(SignatureValidationActor), Context);
                // The certificate is looked up in the store again for every file.
                ValidateSignature message = new ValidateSignature(GetCertificate(), HashEncode.BASE64, file);
                _requests.Add(message.RequesterId);
                actor.Tell(message);
            }

            // With no files to check, no child reply would ever arrive, so an empty result is
            // published straight away.
            if (_requests.Count == 0)
            {
                ValidatedFilesIntegrity notification = new ValidatedFilesIntegrity(_requesterId, _results);
                _mediator.Tell(new Publish(nameof(ValidatedFilesIntegrity), notification, false));
                Become(Ready);
            }
        }

        /// <summary>
        /// Takes the first certificate in the local machine Root store whose subject name matches
        /// the configured one. With no match, indexing [0] throws and the current message fails,
        /// which goes to PreRestart.
        /// </summary>
        private X509Certificate2 GetCertificate()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Find(X509FindType.FindBySubjectName, _options.Certificate.SubjectName, false)[0];
        }

        private void HandleValidatedSignature(SignatureValidated msg)
        {
            // The replying child is stopped as soon as its reply arrives, before the reply is
            // checked.
            Context.Stop(Sender);

            if (_results.ContainsKey(msg.FilePath))
            {
                return;
            }

            _results.Add(msg.FilePath, msg.IsValid);

            // Completion is decided by count. With three files sent, the map is published when the
            // third distinct path is recorded.
            if (!_requests.Count().Equals(_results.Count())) { return; }

            ValidatedFilesIntegrity notification = new ValidatedFilesIntegrity(_requesterId, _results);
            _mediator.Tell(new Publish(nameof(ValidatedFilesIntegrity), notification, false));
            Become(Ready);
        }
    }
}
