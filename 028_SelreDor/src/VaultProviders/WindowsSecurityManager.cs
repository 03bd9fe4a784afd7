/*
 * Windows security manager that reuses the base SecurityManager, with the hash validator,
 * signature validator and the actor registered as IStorage. It supplies two mappings: public vault
 * commands become Storage messages, and Storage replies become public events.
 */
using System.Runtime.Versioning;
using Akka.DependencyInjection;
using Akka.Hosting;
using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Features.Hash.Actors;
using SelreDor.Security.Akka.Features.Signature.Actors;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.Security.Akka.Features.Vault.Actors.Contracts;

namespace VaultProviders;

[SupportedOSPlatform("windows")]
internal class WindowsSecurityManager(IRequiredActor<HashValidator> hashValidatorActor, IRequiredActor<SignatureValidator> signatureValidatorActor, IRequiredActor<IStorage> storageActor) 
    : SelreDor.Security.Akka.Actors.SecurityManager(hashValidatorActor, signatureValidatorActor, storageActor,
        command => command switch 
        {
            StoreSecretCommand data => new Storage.StoreSecret(data.CorrelationId, data.ApplicationName, data.UserName, data.Secret),
            RetreiveSecretCommand data => new Storage.RetreiveSecret(data.CorrelationId, data.ApplicationName),
            RemoveSecretCommand data => new Storage.RemoveSecret(data.CorrelationId, data.ApplicationName),
            _ => throw new ArgumentOutOfRangeException(nameof(command))
        },
        @event => @event switch 
        {
            Storage.SecretStored data => new SecretStoredEvent(data.CorrelationId, data.Success, data.Message),
            Storage.SecretRetrieved data => new SecretRetrievedEvent(data.CorrelationId, data.Secret, data.Success, data.Message),
            Storage.SecretRemoved data => new SecretRemovedEvent(data.CorrelationId, data.Success, data.Message),
            _ => throw new ArgumentOutOfRangeException(nameof(@event))
        }
    )
{
    // Used by ActorRegistry as the actor's name in ActorOf.
    internal const string ActorName = "WindowsManager";
}
