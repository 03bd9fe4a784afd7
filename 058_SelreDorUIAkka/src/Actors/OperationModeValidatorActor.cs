/*
 * Validates an operation mode description file in several asynchronous stages and reports a single
 * OperationModeValidated result to the requester. A ValidateOperationMode request reads the file
 * and asks the description actor to map it. If mapping succeeds, the package directories and the
 * optional EULA are checked on disk, and failed checks are rescheduled with a growing backoff. A
 * child actor then verifies the file's signature against a certificate from the local machine root
 * store. After a valid signature, one child per file checks a SHA-256 hash, and ReplyToSender
 * answers once every registered hash has reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;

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
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Operation Mode Validator Actor
    /// </summary>
    public class OperationModeValidatorActor : ReceiveActor
    {
        /// <summary>
        /// Name of Actor
        /// </summary>
        public const string Name = nameof(OperationModeValidatorActor);

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IFileSystem _fileSystem;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;
        private readonly SecurityOptions _options;
        private readonly TimeSpan _timeout;
        private ICanTell _operationModeDescriptionActor;
        private ICanTell OperationModeDescriptionActor
        {
            get
            {
                // Resolved through SystemActors on first use unless the four-argument constructor
                // injected one. That constructor sets the field after the chained constructor has
                // run, so the injected reference wins.
                _operationModeDescriptionActor ??= SystemActors.OperationModeDescriptionActor(Context);
                return _operationModeDescriptionActor;
            }
        }
        /// <summary>
        /// Requester of the current validation, and every outcome goes here, including the failure
        /// sent from PreRestart. The retry path passes it as the sender of the scheduled message,
        /// so a rerun keeps the same requester.
        /// </summary>
        private IActorRef _sender;
        private IFileInfo _file;
        private OperationModeDescription _operationMode;
        /// <summary>
        /// Text of the EULA file, decoded as UTF-8 by ValidateHash. It is reset to empty on each
        /// request, so the details carry an empty license when the mode has no EULA.
        /// </summary>
        private string _license;
        /// <summary>
        /// Maps each hash request's RequesterId to the file name it checks. Its count is the number
        /// of results ReplyToSender waits for.
        /// </summary>
        private IDictionary<Guid, string> _hashValidations;
        private IDictionary<string, bool> _hashValidationResults;
        /// <summary>
        /// Retries left for the package check; when it is zero, the next failure is reported
        /// instead of rescheduled.
        /// </summary>
        private int _retryCounter;
        private TimeSpan _retryBackoff;
        private double _retryBackoffTimeIncreaseFactor;

        /// <summary>
        /// <see cref="OperationModeValidatorActor"/> Constructor.
        /// </summary>
        /// <param name="options"><see cref="SecurityOptions"/></param>
        /// <param name="actorFactory"><see cref="ISelreDorUIAkkaActorFactory"/></param>
        /// <param name="fileSystem"><see cref="IFileSystem"/></param>
        public OperationModeValidatorActor(IOptions<SecurityOptions> options, ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem)
        {
            _options = options.Value.ThrowIfNull();
            _actorFactory = actorFactory.ThrowIfNull();
            _fileSystem = fileSystem.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // One shared timeout for both Ask calls. When it expires, the Ask fails and the piped
            // Status.Failure ends the request.
            _timeout = TimeSpan.FromSeconds(5);
            // Ready is the only behavior, so a new ValidateOperationMode is accepted at any stage
            // and overwrites the per-request fields.
            Become(Ready);
        }

        /// <summary>
        /// <see cref="OperationModeValidatorActor"/> Constructor.
        /// </summary>
        /// <param name="options"><see cref="SecurityOptions"/></param>
        /// <param name="actorFactory"><see cref="ISelreDorUIAkkaActorFactory"/></param>
        /// <param name="fileSystem"><see cref="IFileSystem"/></param>
        /// <param name="operationModeDescriptionActor"><see cref="ICanTell"/></param>
        public OperationModeValidatorActor(IOptions<SecurityOptions> options, ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem, ICanTell operationModeDescriptionActor)
            : this(options, actorFactory, fileSystem)
        {
            _operationModeDescriptionActor = operationModeDescriptionActor;
        }

        /// <summary>
        /// Create Actor Props.
        /// </summary>
        /// <param name="options"><see cref="SecurityOptions"/></param>
        /// <param name="actorFactory"><see cref="ISelreDorUIAkkaActorFactory"/></param>
        /// <param name="fileSystem"><see cref="IFileSystem"/></param>
        /// <returns>Actor Props.</returns>
        public static Props CreateProps(IOptions<SecurityOptions> options, ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem)
        {
            return Props.Create<OperationModeValidatorActor>(options, actorFactory, fileSystem);
        }

        /// <summary>
        /// Create Actor Props.
        /// </summary>
        /// <param name="options"><see cref="SecurityOptions"/></param>
        /// <param name="actorFactory"><see cref="ISelreDorUIAkkaActorFactory"/></param>
        /// <param name="fileSystem"><see cref="IFileSystem"/></param>
        /// <param name="operationModeDescriptionActor"><see cref="ICanTell"/></param>
        /// <returns>Actor Props.</returns>
        public static Props CreateProps(IOptions<SecurityOptions> options, ISelreDorUIAkkaActorFactory actorFactory, IFileSystem fileSystem, ICanTell operationModeDescriptionActor)
        {
            return Props.Create<OperationModeValidatorActor>(options, actorFactory, fileSystem, operationModeDescriptionActor);
        }

        /// <summary>
        /// Unhandle logger.
        /// </summary>
        /// <param name="message">Message</param>
        protected override void Unhandled(object message)
        {
            // Only logs at debug level and does not call the base method, so unhandled messages
            // are not published as UnhandledMessage.
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

        /// <summary>
        /// Prestart hook
        /// </summary>
        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        /// <summary>
        /// Poststop hook
        /// </summary>
        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        /// <summary>
        /// Prerestart hook
        /// </summary>
        /// <param name="cause">Cause of Exeception</param>
        /// <param name="message">Failure message</param>
        protected override void PreRestart(Exception cause, object message)
        {
            base.PreRestart(cause, message);
            // Runs after the base hook has stopped the children. It reports the exception to the
            // current requester, so a crash in any handler, such as a failed ReadAllText or a
            // missing certificate, still produces an answer.
            _sender.Tell(new OperationModeValidated(_file, cause));
        }

        private void Ready()
        {
            Receive<ValidateOperationMode>(msg =>
            {
                _log.Info(nameof(ValidateOperationMode), msg.OperationModeFile.FullName ?? string.Empty);
                _sender = Sender;
                _file = msg.OperationModeFile;
                _license = string.Empty;
                // These three values come from the message, so a rescheduled retry carries its own
                // reduced counter and enlarged backoff.
                _retryCounter = msg.MaximumRetryAttempts;
                _retryBackoff = msg.BackoffTime;
                _retryBackoffTimeIncreaseFactor = msg.BackoffTimeIncreaseFactor;

                // The whole file is read synchronously; an I/O exception here crashes the actor
                // and is reported through PreRestart.
                var mapOperationModeDescription = new MapOperationModeDescription(_fileSystem.File.ReadAllText(_file.FullName));
                // The result is piped back to Self, so the mapped reply, or a timeout as
                // Status.Failure, comes back through this actor's mailbox.
                OperationModeDescriptionActor.Ask<OperationModeDescriptionMapped>(mapOperationModeDescription, _timeout).PipeTo(Self);
            });

            // Akka tries handlers in registration order, and the two
            // OperationModeDescriptionMapped handlers are split by IsError and IsOk.
            Receive<OperationModeDescriptionMapped>(
                msg => msg.Info.IsError,
                msg =>
                {
                    _log.Error(nameof(OperationModeDescriptionMapped), msg.Info.Error.Message);
                    _sender.Tell(new OperationModeValidated(_file, new Exception(msg.Info.Error.Message)));
                });

            Receive<OperationModeDescriptionMapped>(
                msg => msg.Info.IsOk,
                msg =>
                {
                    _log.Info(nameof(OperationModeDescriptionMapped), "Operation Mode: " + msg.Info.Ok.Name);
                    _operationMode = msg.Info.Ok;
                    if (!IsOperationModeValid(_operationMode.DisplayName, _file.DirectoryName, _operationMode.Packages, _operationMode.Eula))
                    {
                        // Worked example with MaximumRetryAttempts 3, backoff 2s and factor 2:
                        // reruns come after 2s, 4s and 8s with counters 2, 1 and 0. A fourth
                        // failure at counter 0 is then reported to the requester.
                        if (_retryCounter == 0)
                        {
                            _sender.Tell(new OperationModeValidated(_file, new Exception("Some Packages do not exist or are empty")));
                        }
                        else
                        {
                            _log.Error($"Retrying package validation in: {_retryBackoff.TotalSeconds} seconds.");
                            Context.System.Scheduler.ScheduleTellOnce(
                                _retryBackoff,
                                Self,
                                new ValidateOperationMode(
                                    _file,
                                    _retryCounter - 1,
                                    _retryBackoff * _retryBackoffTimeIncreaseFactor,
                                    _retryBackoffTimeIncreaseFactor),
                                _sender);
                        }

                        // Returning here skips signature validation until a rerun passes the
                        // package check.
                        return;
                    }

                    ValidateSignature(_file);
                });

            // The invalid-signature handler is registered before the unconditional one, so the
            // second handler only sees valid results.
            Receive<SignatureValidated>(
                msg => !msg.IsValid,
                msg =>
                {
                    _log.Error(nameof(SignatureValidated), "Signature invalid");
                    // Stops the actor that sent this result before answering the requester.
                    Context.Stop(Sender);
                    _sender.Tell(new OperationModeValidated(_file, new Exception("Signature Invalid")));
                });

            Receive<SignatureValidated>(
                msg =>
                {
                    _log.Info(nameof(SignatureValidated), "Signature valid");
                    Context.Stop(Sender);
                    // Fresh dictionaries for each run, so replies keyed to an earlier run are not
                    // counted.
                    _hashValidations = new Dictionary<Guid, string>();
                    _hashValidationResults = new Dictionary<string, bool>();
                    // Both hash requests are registered within this one handler before any reply
                    // can be processed, because the actor handles one message at a time. This is
                    // what makes the count comparison in ReplyToSender reliable. The content of
                    // FileName is discarded; only the EULA text is kept.
                    ValidateHash(_file, _operationMode.FileName, _operationMode.FileNameHash);
                    if (!string.IsNullOrWhiteSpace(_operationMode.Eula))
                    {
                        _license = ValidateHash(_file, _operationMode.Eula, _operationMode.EulaHash);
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
                // Replies whose RequesterId is not registered for the current run are ignored, for
                // example a late answer from a request that a newer one replaced.
                if (!_hashValidations.ContainsKey(msg.RequesterId))
                {
                    return;
                }

                // Keyed by file name; if Eula named the same file as FileName, this second Add
                // would throw.
                _hashValidationResults.Add(_hashValidations[msg.RequesterId], msg.IsValid);
                ReplyToSender();
            });

            // Reached when an Ask piped to Self fails or times out, and the cause is passed on to
            // the requester.
            Receive<Status.Failure>(msg =>
            {
                _log.Error(nameof(Status.Failure), msg.Cause?.Message ?? string.Empty);
                _sender.Tell(new OperationModeValidated(_file, msg.Cause));
            });
        }

        /// <summary>
        /// Packages resolve against the parent of the directory holding the mode file, while the
        /// EULA resolves against that directory itself. For example, with the file in /a/modes,
        /// package P is checked at /a/P and the EULA at /a/modes. A null package list fails, and an
        /// empty array passes.
        /// </summary>
        private bool IsOperationModeValid(string operationModeName, string directory, string[] packages, string eulaFileName)
        {
            if (packages == null)
            {
                _log.Error("No Packages found for Operation Mode: " + operationModeName);
                return false;
            }

            var arePackagesValid = true;
            foreach (var package in packages)
            {
                var packageDir = Path.Combine(Directory.GetParent(directory).FullName, package);
                // A missing directory and an empty one both fail. The loop does not stop at the
                // first failure, so every bad package is logged.
                if (!_fileSystem.Directory.Exists(packageDir) || _fileSystem.Directory.GetFiles(packageDir).Length == 0)
                {
                    _log.Error("The following package directory does not exist or is empty: " + packageDir);
                    arePackagesValid = false;
                }
            }

            // No EULA name counts as valid; otherwise the named file must exist.
            var isEulaValid = string.IsNullOrWhiteSpace(eulaFileName) || _fileSystem.File.Exists(Path.Combine(directory, eulaFileName));

            return arePackagesValid && isEulaValid;
        }
        private void ValidateSignature(IFileInfo file)
        {
            var filename = Path.Combine(file.DirectoryName, file.FullName);
            // Created through Context as a new child for each request; it is stopped when its
            // SignatureValidated arrives.
            var signatureValidationActor = _actorFactory.CreateActor("SignatureValidationActor", Context);
            // GetCertificate runs inside the handler, so a missing certificate throws here and
            // reaches the requester through PreRestart.
            var signatureValidationMessage = new ValidateSignature(GetCertificate(), HashEncode.BASE64, filename);
            signatureValidationActor.Tell(signatureValidationMessage);
        }

        private System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate()
        {
            var store = new System.Security.Cryptography.X509Certificates.X509Store(
                System.Security.Cryptography.X509Certificates.StoreName.Root,
                System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
            // Indexing [0] throws if no certificate matches the subject name. Passing false for
            // validOnly lets expired or untrusted certificates match.
            var x509Certificate2 = store.Certificates.Find(
                System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName,
                _options.Certificate.SubjectName,
                false)[0];
            return x509Certificate2;
        }

        /// <summary>
        /// Reads the named file from the mode file's directory and starts one hash child for it. It
        /// returns the file's text as UTF-8.
        /// </summary>
        private string ValidateHash(IFileInfo file, string filename, string hash)
        {
            var fileToBeValidated = Path.Combine(file.DirectoryName, filename);

            var bytes = _fileSystem.File.ReadAllBytes(fileToBeValidated);
            var hashValidationActor = _actorFactory.CreateActor("HashValidationActor", Context);
            // The expected hash is compared as hex-encoded SHA-256 of the raw bytes.
            var msg = new ValidateHash(bytes, hash, HashAlgorithm.SHA256, HashEncode.HEX);

            // Registered before the Ask so the piped reply can be matched to its file name.
            _hashValidations.Add(msg.RequesterId, filename);

            hashValidationActor.Ask<HashValidated>(msg, _timeout).PipeTo(Self);

            return Encoding.UTF8.GetString(bytes);
        }
        private void ReplyToSender()
        {
            // Waits until every registered request has answered. With an EULA there are two
            // requests, so the first reply (count 1 of 2) returns early and the second reply
            // completes the check.
            if (!_hashValidationResults.Count.Equals(_hashValidations.Count))
            {
                return;
            }

            // A single failed hash fails the whole validation.
            if (_hashValidationResults.Any(kvp => !kvp.Value))
            {
                _sender.Tell(new OperationModeValidated(_file, new Exception("Hash Values Invalid")));
                return;
            }

            // Combines the mapped description with the EULA text and the mode file's directory as
            // the successful result.
            var operationModeDetail = new OperationModeDetails(_operationMode.Name, _operationMode.DisplayName, _operationMode.Version, _operationMode.FileName, _operationMode.Timeout, _operationMode.DisplayTimeout, _license, _operationMode.Packages, _file.DirectoryName);

            _sender.Tell(new OperationModeValidated(_file, operationModeDetail));
        }
    }
}
