/*
 * Checks an operation mode found on disk before it is used. On a ValidateOperationModeCommand it
 * asks the security manager actor to verify the signature of the description file. It then asks it
 * to verify SHA-256 hex hashes of the referenced file and of the EULA content. Each request is an
 * Ask with a 15-second timeout, and any failed step throws, which ends the chain. The outcome goes
 * back to the original sender as an OperationModeValidatedEvent carrying the operation mode and,
 * on failure, the exception.
 */
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.Options;
using SelreDor.Security.Akka.Actors;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelreDor.UI.Akka.Features.OperationMode.Actors
{
    [ExcludeFromCodeCoverage]
    public sealed class OperationModeValidatorActor : ReceiveActor
    {
        public const string NAME = nameof(OperationModeValidatorActor);
        private readonly ILoggingAdapter _log = Context.GetLogger();
        private readonly SecurityOptions _securityOptions;
        /// <summary>
        /// Applied to every Ask sent to the security manager; an Ask that runs out of time faults
        /// its task and so fails the whole validation.
        /// </summary>
        private readonly TimeSpan _timeout;
        private readonly IActorRef _securityManager;


        public sealed record ValidateOperationModeCommand(OperationModeScannerActor.OperationModeEntity OperationMode)
        {
            public static ValidateOperationModeCommand Create(OperationModeScannerActor.OperationModeEntity operationMode)
            {
                return new ValidateOperationModeCommand(operationMode);
            }
        }

        public OperationModeValidatorActor(IOptions<SecurityOptions> securityOptions, IActorRef securityManager)
        {
            _securityOptions = securityOptions.Value;
            _securityManager = securityManager;
            _timeout = TimeSpan.FromSeconds(15);

            Receive<ValidateOperationModeCommand>(validateOperationMode =>
            {
                _log.Debug($"{nameof(ValidateOperationModeCommand)} - {validateOperationMode.OperationMode.OperationModeDescriptionPath}");

                // Sender is copied into a local because the continuations run after this handler
                // returns, when the actor's Sender no longer refers to this message's sender.
                var sender = Sender;
                ValidateOperationModeSignature(validateOperationMode.OperationMode.OperationModeDescriptionPath)
                   .ContinueWith(async task =>
                   {
                       // Each check throws rather than returning a value, so the async lambda's
                       // task faults and the failure reaches the sender through PipeTo's exception
                       // mapping.
                       if (task.IsFaulted)
                       {
                           _log.Error($"{nameof(ValidateOperationModeCommand)} - {task.Exception?.Message}");
                           throw task.Exception ?? new Exception("Signature validation failed");
                       }
                       if (task.Result is not SignatureValidatedEvent signatureValidatedEvent)
                       {
                           _log.Error($"{nameof(ValidateOperationModeCommand)} - {task.Result?.GetType().Name}");
                           throw new Exception("Signature validation failed");
                       }
                       if (!signatureValidatedEvent.Success)
                       {
                           _log.Error($"{nameof(ValidateOperationModeCommand)} - Signature invalid");
                           throw new Exception("Signature validation failed");
                       }
                       _log.Info($"{nameof(ValidateOperationModeCommand)} - Signature valid");

                       // The bytes of the file that FileName names, beside the description, are
                       // compared against FileNameHash from the description.
                       var taskOperationModeHash = ValidateOperationModeHash(File.ReadAllBytes(Path.Combine(validateOperationMode.OperationMode.OperationModeDirectory, validateOperationMode.OperationMode.OperationModeDescription.FileName)), validateOperationMode.OperationMode.OperationModeDescription.FileNameHash);
                       // With an empty or whitespace EULA, a completed HashValidatedEvent with
                       // Success true is used, so the combined check below still sees two results
                       // and passes for the EULA.
                       var taskEulaHash = string.IsNullOrWhiteSpace(validateOperationMode.OperationMode.OperationModeDescription.Eula)
                                    ? Task.Run(() => { return new SelreDor.Security.Akka.Actors.HashValidatedEvent(Guid.Empty, null, true, string.Empty); })
                                    : ValidateOperationModeHash(validateOperationMode.OperationMode.EulaContent, validateOperationMode.OperationMode.OperationModeDescription.EulaHash);

                       // The two hash checks run concurrently. Awaiting this continuation makes
                       // any exception it throws fault the outer task, so the operation mode is
                       // returned only after both hashes pass.
                       await Task.WhenAll(taskOperationModeHash, taskEulaHash).ContinueWith(taskHash =>
                       {
                           if (taskHash.IsFaulted)
                           {
                               _log.Error($"{nameof(ValidateOperationModeCommand)} - {taskHash.Exception?.Message}");
                               throw taskHash.Exception ?? new Exception("Hash validation failed");
                           }
                           if (taskHash.Result is not SelreDor.Security.Akka.Actors.HashValidatedEvent[] hashValidatedEvent)
                           {
                               _log.Error($"{nameof(ValidateOperationModeCommand)} - {taskHash.Result?.GetType().Name}");
                               throw new Exception("Hash validation failed");
                           }
                           // One unsuccessful result, for either the file or the EULA, fails the
                           // whole validation.
                           if (hashValidatedEvent.Any(hashValidatedEvent => !hashValidatedEvent.Success))
                           {
                               _log.Error($"{nameof(ValidateOperationModeCommand)} - Hash invalid");
                               throw new Exception("Hash validation failed");
                           }
                           _log.Info($"{nameof(ValidateOperationModeCommand)} - Hash valid");
                       });
                       // The returned entity becomes the success result. Unwrap flattens the task
                       // produced by the async continuation, and PipeTo sends either a success
                       // event or a failure event holding the exception to the captured sender,
                       // with this actor as sender.
                       return validateOperationMode.OperationMode;
                   }).Unwrap().PipeTo(sender, Self,
                                            operationMode => OperationModeValidatedEvent.Create(operationMode),
                                            exception => OperationModeValidatedEvent.Create(validateOperationMode.OperationMode, exception));
            });
        }


        public static Props CreateProps(IOptions<SecurityOptions> securityOptions, IActorRef securityManager)
        {
            return Props.Create<OperationModeValidatorActor>(securityOptions, securityManager);
        }

        #region Signature

        /// <summary>
        /// Opens the local machine's trusted root store read-only and takes the first certificate
        /// whose subject name matches the configured one. Passing false for validOnly also admits
        /// certificates that would not pass validation, and an empty result makes the [0] indexer
        /// throw.
        /// </summary>
        private X509Certificate2 GetCertificate()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Find(X509FindType.FindBySubjectName, _securityOptions.Certificate.SubjectName, false)[0];
        }

        /// <summary>
        /// The signature is checked with the store certificate, base64 encoding and SHA-256. This
        /// runs synchronously in the message handler, before any continuation is attached.
        /// </summary>
        private Task<SignatureValidatedEvent> ValidateOperationModeSignature(String filePath)
        {
            var validateSignatureCommand = new ValidateSignatureCommand(GetCertificate(), Security.Akka.Features.Hash.Enums.HashEncode.BASE64, filePath, HashAlgorithmName.SHA256);
            return _securityManager.Ask<Security.Akka.Actors.SignatureValidatedEvent>(validateSignatureCommand, _timeout);
        }

        /// <summary>
        /// Hashes are compared as SHA-256 hex strings, unlike the base64 signature. The byte-array
        /// command needs the content in memory, which is why the referenced file is read in full by
        /// the caller.
        /// </summary>
        private Task<Security.Akka.Actors.HashValidatedEvent> ValidateOperationModeHash(byte[] fileContent, String hash)
        {
            var validateHashCommandByte = Security.Akka.Actors.ValidateHashCommandByte.Create(fileContent, hash, HashAlgorithmName.SHA256, Security.Akka.Features.Hash.Enums.HashEncode.HEX);
            return _securityManager.Ask<Security.Akka.Actors.HashValidatedEvent>(validateHashCommandByte, _timeout);
        }

        #endregion

        /// <summary>
        /// Reply sent for each command; a failure still carries the operation mode, so the receiver
        /// knows which one was rejected.
        /// </summary>
        public sealed record OperationModeValidatedEvent
        {
            private OperationModeValidatedEvent(OperationModeScannerActor.OperationModeEntity operationMode)
            {
                OperationMode = operationMode;
            }
            private OperationModeValidatedEvent(OperationModeScannerActor.OperationModeEntity operationMode, Exception error) : this(operationMode)
            {
                Error = error;
            }

            public OperationModeScannerActor.OperationModeEntity OperationMode { get; init; }
            public Exception? Error { get; init; }

            /// <summary>
            /// True only when there is no error and an operation mode is present; the attribute
            /// lets the compiler treat OperationMode as non-null when this is true.
            /// </summary>
            [MemberNotNullWhen(true, nameof(OperationMode))]
            public bool Success => Error == null && OperationMode != null;

            public static OperationModeValidatedEvent Create(OperationModeScannerActor.OperationModeEntity operationMode)
            {
                return new OperationModeValidatedEvent(operationMode);
            }

            public static OperationModeValidatedEvent Create(OperationModeScannerActor.OperationModeEntity operationMode, Exception error)
            {
                return new OperationModeValidatedEvent(operationMode, error);
            }
        }
    }
}
