/*
 * Checks a scanned software package before it is used. On a ValidatePackageCommand the actor asks
 * a security manager actor to verify the signature of the package description file. If that
 * passes, it asks the same actor to hash-check the metadata file and, when an expected hash is
 * given, the EULA content. The checks run as chained tasks off the actor thread, and the outcome
 * is piped back to the original sender as a PackageValidatedEvent holding the package and, on
 * failure, the error. This actor only builds the requests, supplies the certificate and applies
 * the five-second timeout to each Ask.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Akka.Actor;
using Akka.Event;

using Microsoft.Extensions.Options;

using SelreDor.UI.Akka.Configurations;
using SelreDor.Security.Akka.Actors;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;

[ExcludeFromCodeCoverage]
public sealed class PackageDescriptionValidatorActor : ReceiveActor
{
    public const string NAME = nameof(PackageDescriptionValidatorActor);

    private readonly ILoggingAdapter _log;
    private readonly SecurityOptions _securityOptions;
    private readonly TimeSpan _timeout;
    private readonly IActorRef _securityManager;

    /// <summary>
    /// Request message; the Ready handler reads the description path, package directory, metadata
    /// file name, expected hashes and EULA content from the package it carries.
    /// </summary>
    public sealed record ValidatePackageCommand(PackageScannerActor.PackageEntity Package)
    {
        public static ValidatePackageCommand Create(PackageScannerActor.PackageEntity package)
        {
            return new ValidatePackageCommand(package);
        }
    }

    /// <summary>
    /// Reply to the requester; Success is true only when Error is null and Package is set, so a
    /// failed check yields false even though the package is still attached.
    /// </summary>
    public sealed record PackageValidatedEvent
    {
        public PackageValidatedEvent(PackageScannerActor.PackageEntity? package)
        {
            Package = package;
        }

        public PackageValidatedEvent(PackageScannerActor.PackageEntity? package, Exception? error) : this(package)
        {
            Error = error;
        }

        public PackageScannerActor.PackageEntity? Package { get; init; }

        public Exception? Error { get; init; }

        public bool Success => Error is null && Package is not null;
        public static PackageValidatedEvent Create(PackageScannerActor.PackageEntity package)
        {
            return new PackageValidatedEvent(package);
        }

        public static PackageValidatedEvent Create(PackageScannerActor.PackageEntity package, Exception error)
        {
            return new PackageValidatedEvent(package, error);
        }
    }

    public PackageDescriptionValidatorActor(IOptions<SecurityOptions> securityOptions, IActorRef securityManager)
    {
        _securityOptions = securityOptions.Value;
        _securityManager = securityManager;

        _log = Context.GetLogger();

        // The signature request and each of the two concurrent hash requests may wait up to this
        // long.
        _timeout = TimeSpan.FromSeconds(5);

        // Installs the Ready handlers; without it no message has a handler and every message goes
        // to Unhandled.
        Become(Ready);
    }

    public static Props CreateProps(IOptions<SecurityOptions> securityOptions, IActorRef securityManager)
    {
        return Props.Create<PackageDescriptionValidatorActor>(securityOptions, securityManager);
    }

    /// <summary>
    /// Base is not called, so messages without a handler are only logged at debug level.
    /// </summary>
    protected override void Unhandled(object message)
    {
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

    private void Ready()
    {
        Receive<ValidatePackageCommand>(validatePackageDescription =>
        {
            _log.Debug($"ValidatePackageDescription - {validatePackageDescription.Package.PackageDescriptionSummary.PackageItem.Name}");

            // Sender is captured here because it is only valid while this message is being
            // processed; the continuation runs later on another thread and replies to this copy.
            IActorRef sender = Sender;

            // The continuation is async, so the chain produces a task whose result is itself a
            // task; the success mapping below reads package.Result to reach the returned package.
            ValidatePackageSignature(validatePackageDescription.Package.PackageDescriptionSummaryPath).ContinueWith(async task =>
            {
                if(task.IsFaulted)
                {
                    _log.Error($"ValidatePackageCommand - {task.Exception?.Message}");
                    throw task.Exception ?? new Exception("Signature validation failed");
                }

                // Ask already yields a SignatureValidatedEvent, so this cast guards only against a
                // null result; a null result or an unsuccessful signature stops the chain with an
                // exception before any hash is checked.
                SignatureValidatedEvent? signatureValidatedEvent = task.Result as SignatureValidatedEvent;
                if(signatureValidatedEvent is null)
                {
                    _log.Error($"ValidatePackageCommand - {task.Result?.GetType().Name}");
                    throw new Exception("Signature validation failed");
                }

                if(!signatureValidatedEvent.Success)
                {
                    _log.Error("ValidatePackageCommand - Signature invalid");
                    throw new Exception("Signature validation failed");
                }

                _log.Info("ValidatePackageCommand - Signature valid");

                /// Check the package hash value
                Task<HashValidatedEvent> taskPackageHash = ValidatePackageHash(File.ReadAllBytes(Path.Combine(validatePackageDescription.Package.PackageDirectory, validatePackageDescription.Package.PackageDescriptionSummary.SoftwareComponent.MetadataFilename)), validatePackageDescription.Package.PackageDescriptionSummary.SoftwareComponent.Hash);

                /// Check the EULA hash value
                Task<HashValidatedEvent> taskEulaHash;
                // A null, empty or whitespace expected EULA hash skips the EULA comparison.
                if(!string.IsNullOrWhiteSpace(validatePackageDescription.Package.PackageDescriptionSummary.SoftwareComponent.EULAFileHash))
                {
                    taskEulaHash = ValidatePackageHash(validatePackageDescription.Package.EulaContent, validatePackageDescription.Package.PackageDescriptionSummary.SoftwareComponent.EULAFileHash);
                }
                else
                {
                    /// If no EULA hash is provided this task is always successful
                    taskEulaHash = Task.Run(() => new HashValidatedEvent(Guid.Empty, null, true, string.Empty));
                }
                // Both hash requests run concurrently. An exception thrown in the inner
                // continuation faults the awaited task, so it propagates out of the async lambda
                // instead of reaching the return below.
                await Task.WhenAll(taskPackageHash, taskEulaHash).ContinueWith(taskHash =>
                {
                    if(taskHash.IsFaulted)
                    {
                        _log.Error($"ValidatePackageCommand - {taskHash.Exception?.Message}");
                        throw taskHash.Exception ?? new Exception("Hash validation failed");
                    }

                    HashValidatedEvent[]? hashValidatedEvent = taskHash.Result as HashValidatedEvent[];
                    if(hashValidatedEvent is null)
                    {
                        _log.Error($"ValidatePackageCommand - {taskHash.Result?.GetType().Name}");
                        throw new Exception("Hash validation failed");
                    }

                    // One failed comparison, metadata or EULA, rejects the whole package.
                    if(hashValidatedEvent.Any(hashValidatedEvent => !hashValidatedEvent.Success))
                    {
                        _log.Error("ValidatePackageCommand - Hash invalid");
                        throw new Exception("Hash validation failed");
                    }

                    _log.Info("ValidatePackageCommand - Hash valid");
                });

                // Reached only after the signature check and both hash checks have passed.
                return validatePackageDescription.Package;

            }).PipeTo(sender, Self,
                        package => PackageValidatedEvent.Create(package.Result),
                        exception => PackageValidatedEvent.Create(validatePackageDescription.Package, exception));
        });
    }

    /// <summary>
    /// GetCertificate runs synchronously on the actor thread here, so a certificate lookup failure
    /// throws inside the message handler rather than in the task chain.
    /// </summary>
    private Task<SignatureValidatedEvent> ValidatePackageSignature(string filePath)
    {
        // The signature (Base64) is checked as SHA-256 over the description file at this path.
        ValidateSignatureCommand validateMessage = new ValidateSignatureCommand(Certificate: GetCertificate(), SignatureEncode: SelreDor.Security.Akka.Features.Hash.Enums.HashEncode.BASE64, FilePath: filePath, AlgorithmName: HashAlgorithmName.SHA256);
        // If no reply arrives within _timeout, the returned task faults.
        return _securityManager.Ask<SignatureValidatedEvent>(validateMessage, _timeout);
    }

    private X509Certificate2 GetCertificate()
    {
        X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        // validOnly is false, so expired or untrusted certificates with a matching subject name
        // are also returned.
        X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindBySubjectName, _securityOptions.Certificate.SubjectName, false);
        // The first match is used; with no match, indexing the empty collection throws before any
        // request is sent.
        return certificates[0];
    }

    private Task<HashValidatedEvent> ValidatePackageHash(byte[] fileContent, string hash)
    {
        // Content is hashed with SHA-256 and compared against the expected hash in hexadecimal.
        ValidateHashCommandByte validateMessage = ValidateHashCommandByte.Create(fileContent, hash, HashAlgorithmName.SHA256, SelreDor.Security.Akka.Features.Hash.Enums.HashEncode.HEX);
        // The result is combined with the EULA check by Task.WhenAll in the Ready handler.
        return _securityManager.Ask<HashValidatedEvent>(validateMessage, _timeout);
    }
}
