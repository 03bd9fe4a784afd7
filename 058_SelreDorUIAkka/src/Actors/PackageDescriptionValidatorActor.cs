/*
 * Validates a package description file through a chain of actor messages. It reads the file, asks
 * a package-description actor to map it, and checks that the referenced metadata file and optional
 * EULA file exist, retrying with a growing backoff. It then has a child actor check the file's
 * signature against a certificate from the machine root store, and spawns hash-validation children
 * for the referenced files. State for the request in progress is kept in fields and overwritten by
 * each new ValidatePackageDescription. The original requester gets one PackageDescriptionValidated
 * reply, carrying either a PackageAvailable or an exception.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Security;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Hash;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.ValueObject.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SelreDor.UI.Akka.Actors
{

    public class PackageDescriptionValidatorActor : ReceiveActor
    {
        #region Constants
        /// <summary>
        /// Used as the logging source name.
        /// </summary>
        public const string Name = nameof(PackageDescriptionValidatorActor);
        #endregion Constants

        #region Fields
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IFileSystem _fileSystem;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;
        private readonly SecurityOptions _options;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Filled lazily through the PackageDescriptionActor property unless the four-argument
        /// constructor presets it.
        /// </summary>
        private ICanTell _packageDescriptionActor;
        /// <summary>
        /// The requester of the current validation, captured because later replies arrive in
        /// handlers whose Sender is a child actor or this actor.
        /// </summary>
        private IActorRef _sender;
        private IFileInfo _file;
        private IPackageDescriptionSummary _packageDescriptionSummary;
        private string _license;
        /// <summary>
        /// Maps the RequesterId of each outgoing ValidateHash to the file name it checks.
        /// </summary>
        private IDictionary<Guid, string> _hashValidations;
        /// <summary>
        /// File name to hash outcome, filled as HashValidated replies arrive; ReplyToSender
        /// compares its count with _hashValidations.
        /// </summary>
        private IDictionary<string, bool> _hashValidationResults;
        private int _retryCounter;
        private TimeSpan _retryBackoff;
        private double _retryBackoffTimeIncreaseFactor;
        #endregion Fields

        #region Private Properties
        private ICanTell PackageDescriptionActor
        {
            get
            {
                // The system lookup runs only when no reference was injected, and its result is
                // cached for later messages.
                if (_packageDescriptionActor == null)
                {
                    _packageDescriptionActor = SystemActors.PackageDescriptionActor(Context);
                }

                return _packageDescriptionActor;
            }
        }
        #endregion Private Properties

        #region Constructor
        public PackageDescriptionValidatorActor(IOptions<SecurityOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem)
        {
            _options = options.Value.ThrowIfNull(nameof(options.Value));
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _fileSystem = fileSystem.ThrowIfNull(nameof(fileSystem));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Shared timeout for the mapping Ask and every hash Ask; expiry reaches this actor as
            // a Status.Failure.
            _timeout = TimeSpan.FromSeconds(5);
            // Registers the Ready handlers as the only behavior this actor has.
            Become(Ready);
        }

        public PackageDescriptionValidatorActor(IOptions<SecurityOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem,
            ICanTell packageDescriptionActor) : this(options, actorFactory, fileSystem)
        {
            // Runs after the chained constructor, so the injected reference replaces the lazy
            // lookup.
            _packageDescriptionActor = packageDescriptionActor;
        }
        #endregion Constructor

        #region Props
        public static Props CreateProps(IOptions<SecurityOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem)
        {
            return Props.Create(() => new PackageDescriptionValidatorActor(options,
                actorFactory, fileSystem));
        }

        public static Props CreateProps(IOptions<SecurityOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem,
            ICanTell packageDescriptionActor)
        {
            return Props.Create(() => new PackageDescriptionValidatorActor(options,
                actorFactory, fileSystem, packageDescriptionActor));
        }
        #endregion Props

        #region Message Handlers
        protected override void Unhandled(object message)
        {
            // base.Unhandled is not called, so unmatched messages are only logged at debug level.
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        /// <summary>
        /// This method is called when an actor is restarted, as opposed to being stopped and then started again later.
        /// 
        /// The default implementation is to stop all the actor's child actors and then call PostStop, 
        /// which hopefully will clean up this actor.
        ///
        /// The message argument specifies the message that was being processed when the actor was restarted. 
        /// This is usually also the message that caused the exception.
        ///
        /// The requester is informed about the failure.
        /// </summary>
        /// <param name="reason">The exception that caused the restart</param>
        /// <param name="message">The message that is currently processed when exception was thrown</param>
        protected override void PreRestart(Exception reason, object message)
        {
            base.PreRestart(reason, message);
            // The exception that caused the restart is delivered to the current requester as its
            // validation result.
            _sender.Tell(new PackageDescriptionValidated(_file, reason));
        }

        /// <summary>
        /// Default message handling as a ReadyState.
        /// </summary>
        private void Ready()
        {
            Receive<ValidatePackageDescription>(msg =>
            {
                _log.Info(nameof(ValidatePackageDescription), msg.PackageDescriptionFile.FullName ?? "");
                // A scheduled retry is sent with _sender as its sender, so retries keep the same
                // requester.
                _sender = Sender;
                _file = msg.PackageDescriptionFile;
                _license = string.Empty;
                _retryCounter = msg.MaximumRetryAttempts;
                _retryBackoff = msg.BackoffTime;
                _retryBackoffTimeIncreaseFactor = msg.BackoffTimeIncreaseFactor;
                // The whole file is read synchronously here; an I/O exception escapes to the
                // supervisor rather than being replied directly.
                var mapPackageDescription = new MapPackageDescription(_fileSystem.File.ReadAllText(_file.FullName));
                // The Ask result is piped back to Self, so mapping results and failures come in as
                // ordinary messages.
                PackageDescriptionActor.Ask<PackageDescriptionMapped>(mapPackageDescription,
                    _timeout).PipeTo(Self);
            });

            // The IsError and IsOk predicates pick which of the two PackageDescriptionMapped
            // handlers runs.
            Receive<PackageDescriptionMapped>(msg => msg.Info.IsError, msg =>
            {
                _log.Error(nameof(PackageDescriptionMapped), msg.Info.Error.Message);
                _sender.Tell(new PackageDescriptionValidated(_file, new Exception(msg.Info.Error.Message)));
            });

            Receive<PackageDescriptionMapped>(msg => msg.Info.IsOk, msg =>
            {
                _log.Info(nameof(PackageDescriptionMapped), "PackageDescription: " + msg.Info.Ok.Package.Name);
                _packageDescriptionSummary = msg.Info.Ok;
                if (!IsPackageValid(_file.DirectoryName,
                    _packageDescriptionSummary.Component.MetadataFilename,
                    _packageDescriptionSummary.Component.EULAFile))
                {
                    // With 3 attempts, 2s backoff and factor 2, checks are retried after 2s, 4s
                    // and 8s; the fourth miss arrives with counter 0 and reports missing files.
                    if (_retryCounter == 0)
                    {
                        _sender.Tell(new PackageDescriptionValidated(_file, new Exception("Missing files in the package")));
                    }
                    else
                    {
                        _log.Error($"Retrying package validation in: {_retryBackoff.TotalSeconds} seconds.");
                        // A retry resends ValidatePackageDescription to Self, so the file is read
                        // and mapped again, not just rechecked for files.
                        Context.System.Scheduler.ScheduleTellOnce(
                           _retryBackoff,
                           Self,
                           new ValidatePackageDescription(_file, _retryCounter - 1, _retryBackoff * _retryBackoffTimeIncreaseFactor, _retryBackoffTimeIncreaseFactor),
                           _sender);
                    }
                }
                else
                {
                    ValidateSignature(_file);
                }

            });

            // Handlers are tried in registration order, so this predicate handler takes invalid
            // signatures and the next handler gets the rest.
            Receive<SignatureValidated>(msg => !msg.IsValid, msg =>
            {
                _log.Error(nameof(SignatureValidated), "Signature invalid");
                // The signature child is one-shot and is stopped once it has answered.
                Context.Stop(Sender);
                _sender.Tell(new PackageDescriptionValidated(_file, new Exception("Signature Invalid")));
            });

            Receive<SignatureValidated>(msg =>
            {
                _log.Info(nameof(SignatureValidated), "Signature valid");
                Context.Stop(Sender);
                // Fresh dictionaries for this round, created before ValidateHash registers its
                // request ids in them.
                _hashValidations = new Dictionary<Guid, string>();
                _hashValidationResults = new Dictionary<string, bool>();
                ValidateHash(_file, _packageDescriptionSummary.Component.MetadataFilename,
                    _packageDescriptionSummary.Component.Hash);
                
                // The EULA is hashed only when its name is non-blank, so one or two results are
                // awaited.
                if (!string.IsNullOrWhiteSpace(_packageDescriptionSummary.Component.EULAFile))
                {
                    // The decoded EULA text becomes the license carried by PackageAvailable.
                    _license = ValidateHash(_file, _packageDescriptionSummary.Component.EULAFile, 
                        _packageDescriptionSummary.Component.EULAFileHash);
                }
            });

            Receive<HashValidated>(msg =>
            {
                if (msg.IsValid)
                {
                    _log.Info(nameof(HashValidated), "Hash valid");
                }
                else
                {
                    _log.Error(nameof(HashValidated), "Hash invalid");
                }
                Context.Stop(Sender);
                // Replies whose RequesterId was not registered in the current dictionaries are
                // dropped without counting toward completion.
                if (!_hashValidations.ContainsKey(msg.RequesterId))
                {
                    return;
                }
                _hashValidationResults.Add(_hashValidations[msg.RequesterId], msg.IsValid);
                ReplyToSender();
            });

            // Failed piped Asks, including timeouts, end the validation with the failure cause.
            Receive<Status.Failure>(msg =>
            {
                _log.Error(nameof(Status.Failure), msg.Cause?.Message ?? "");
                _sender.Tell(new PackageDescriptionValidated(_file, msg.Cause));
            });
        }
        #endregion Message Handlers

        private bool IsPackageValid(string directory, string metadataFileName, string eulaFileName)
        {
            // Both files are looked up relative to the directory of the description file.
            var isMetadataValid = _fileSystem.File.Exists(Path.Combine(directory, metadataFileName));
            // A blank EULA name counts as satisfied, since the EULA is optional.
            var isEulaValid = string.IsNullOrWhiteSpace(eulaFileName) ||
                _fileSystem.File.Exists(Path.Combine(directory, eulaFileName));
            return isMetadataValid && isEulaValid;
        }

        private void ValidateSignature(IFileInfo file)
        {
            // Path.Combine returns the second argument when it is rooted, so an absolute FullName
            // is used unchanged.
            var filePath = Path.Combine(file.DirectoryName, file.FullName);
            // A new child is created per signature check; the SignatureValidated handlers stop it.
            var actorRef = _actorFactory.CreateActor("SignatureValidationActor", Context);
            var validateSignature = new ValidateSignature(GetCertificate(), HashEncode.BASE64, filePath);
            actorRef.Tell(validateSignature);
        }

        private X509Certificate2 GetCertificate()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // Matching is by subject name with validOnly set to false; indexing [0] throws when no
            // certificate matches.
            var certificate = store.Certificates.Find(X509FindType.FindBySubjectName,
                _options.Certificate.SubjectName, false)[0];
            return certificate;
        }

        /// <summary>
        /// Starts an asynchronous hash check and returns the file's UTF-8 text; only the EULA call
        /// uses that return value.
        /// </summary>
        private string ValidateHash(IFileInfo file, string filename, string hash)
        {
            var filePath = Path.Combine(file.DirectoryName, filename);
            var fileBytes = _fileSystem.File.ReadAllBytes(filePath);
            var actorRef = _actorFactory.CreateActor("HashValidationActor", Context);
            // The file bytes are hashed with SHA-256 and compared against the expected value in
            // hex encoding.
            var validateHash = new ValidateHash(fileBytes, hash, HashAlgorithm.SHA256, HashEncode.HEX);
            // Registered before the Ask so that the reply can be matched back to this file name.
            _hashValidations.Add(validateHash.RequesterId, filename);
            actorRef.Ask<HashValidated>(validateHash, _timeout).PipeTo(Self);
            return Encoding.UTF8.GetString(fileBytes);
        }

        private void ReplyToSender()
        {
            // Waits until every registered hash check has answered; earlier calls return without
            // replying.
            if (!_hashValidationResults.Count.Equals(_hashValidations.Count))
            {
                return;
            }
            // A single failed hash fails the whole package.
            if (_hashValidationResults.Any(kvp => !kvp.Value))
            {
                _sender.Tell(new PackageDescriptionValidated(_file, new Exception("Hash Values Invalid")));
                return;
            }
            // _license stays empty when the package has no EULA file.
            var packageInstance = new PackageAvailable(_packageDescriptionSummary, _file.DirectoryName, _license);
            _sender.Tell(new PackageDescriptionValidated(_file, packageInstance));
        }
    }
}
