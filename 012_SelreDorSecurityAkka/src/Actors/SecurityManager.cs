/*
 * Routes security requests to worker actors: hash and signature commands go to the registered
 * validator actors, and storage commands go to the storage actor, each through Ask. The reply, or
 * the failure of the Ask, is turned into an event and piped back to the sender of the original
 * command, so callers never deal with the workers directly. A derived class supplies the storage
 * translators through the protected constructor.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Hash.Actors;
using SelreDor.Security.Akka.Features.Signature.Actors;
using SelreDor.Security.Akka.Features.Vault.Actors.Contracts;

namespace SelreDor.Security.Akka.Actors
{
    internal abstract class SecurityManager : ReceiveActor, ISecurityManager
    {
        private readonly IActorRef _hashValidatorActor;
        private readonly IActorRef _signatureValidatorActor;
        private readonly IActorRef _storageActor;

        protected SecurityManager(
            IRequiredActor<HashValidator> requiredActorHashValidator,
            IRequiredActor<SignatureValidator> requiredActorSignatureValidator,
            IRequiredActor<IStorage> requiredActorStorage,
            Func<IStorageCommand, object>? strorageCommandTranslator = null, Func<object, IStorageEvent>? strorageEventTranslator = null)
        {
            // Actor references are taken once from the Akka.Hosting required-actor lookups and
            // reused for every message.
            _hashValidatorActor = requiredActorHashValidator.ActorRef;
            _signatureValidatorActor = requiredActorSignatureValidator.ActorRef;
            _storageActor = requiredActorStorage.ActorRef;

            Receive<ValidateHashCommandBase>(
                validateHashCommand =>
                {
                    // Sender is read here, synchronously inside the handler, so the piped result
                    // reaches the original caller even though the Ask completes later. An Ask
                    // failure, such as a timeout, becomes an error event carrying the exception
                    // message.
                    _hashValidatorActor.Ask<HashValidator.HashValidated>(validateHashCommand.ToValidateHash()).PipeTo(
                        Sender,
                        success: hashValidated => hashValidated.ToEvent(validateHashCommand),
                        failure: exception => validateHashCommand.ToEventError(exception.Message)
                    );
                });

            Receive<ValidateSignatureCommand>(
               validateSignatureCommand =>
               {
                   _signatureValidatorActor.Ask<SignatureValidator.SignatureValidated>(validateSignatureCommand.ToValidateSignature()).PipeTo(
                        Sender,
                        success: signatureValidated => signatureValidated.ToEvent(validateSignatureCommand),
                        failure: exception => validateSignatureCommand.ToEventError(exception.Message)
                    );
               }, null);

            // The predicate lets this handler match only when both translators were given; without
            // them, storage commands go unhandled. The command translator builds the message the
            // storage actor receives, and the reply, typed only as object, is converted by the
            // event translator.
            Receive<IStorageCommand>(
                _ => strorageCommandTranslator != null && strorageEventTranslator != null,
                vaultCommand =>
                {
#pragma warning disable CS8604 // Possible null reference argument.
                    _storageActor.Ask<object>(strorageCommandTranslator!(vaultCommand)).PipeTo(
#pragma warning restore CS8604 // Possible null reference argument.
                        Sender,
                        success: vaultEvent => strorageEventTranslator!(vaultEvent),
                        failure: exception => vaultCommand.ToEventError(exception.Message)
                    );
                });
        }
    }
}
