/*
 * Reply to ValidateSignature, naming the checked file and its verdict.
 */
using System;

namespace Ixdalin.Security.Akka.Messages.Events
{
    public record SignatureValidated(Guid RequesterId, Boolean IsValid, string FilePath);
}
