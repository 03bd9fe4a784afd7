/*
 * Reports a hash check's outcome with its original command, a success flag and a message, keyed by
 * correlation id.
 */
using Newtonsoft.Json;
using SelreDor.Security.Akka.Messages.Contracts;

namespace SelreDor.Security.Akka.Actors;

public record HashValidatedEvent(
    Guid CorrelationId,
    
    ValidateHashCommandBase Reference, bool Success, string Message) : MessageIdentifiable<Guid>(CorrelationId);
