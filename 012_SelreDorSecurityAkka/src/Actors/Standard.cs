/*
 * A concrete SecurityManager that adds only the Name constant; it passes the hash validator,
 * signature validator and storage actor references, obtained through Akka.Hosting IRequiredActor,
 * straight to the base constructor.
 */
using Akka.Hosting;
using SelreDor.Security.Akka.Features.Hash.Actors;
using SelreDor.Security.Akka.Features.Signature.Actors;
using SelreDor.Security.Akka.Features.Vault.Actors.Contracts;

namespace SelreDor.Security.Akka.Actors;

internal class Standard(
    IRequiredActor<HashValidator> requiredActorHashValidator,
    IRequiredActor<SignatureValidator> requiredActorSignatureValidator,
    IRequiredActor<IStorage> requiredActorStorage)
    : SecurityManager(
        requiredActorHashValidator,
        requiredActorSignatureValidator,
        requiredActorStorage)
{
    internal const string Name = nameof(Standard);
}
