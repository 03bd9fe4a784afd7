/*
 * Result of a signature validation, carrying the original command and keyed by CorrelationId.
 */
using SelreDor.Security.Akka.Messages.Contracts;

namespace SelreDor.Security.Akka.Actors;

public record SignatureValidatedEvent(
    Guid CorrelationId,
    ValidateSignatureCommand Reference,
    bool Success,
    string Message)
    : MessageIdentifiable<Guid>(CorrelationId);
