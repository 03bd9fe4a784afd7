/*
 * Reply to ValidateHash, matched to its request by RequesterId.
 */
using System;

namespace Ixdalin.Security.Akka.Messages.Events
{
    public record HashValidated(Guid RequesterId, Boolean IsValid);
}
