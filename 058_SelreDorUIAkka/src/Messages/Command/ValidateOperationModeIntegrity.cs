/*
 * Command pairing an operation mode description and a directory name with a requester id; the
 * shorter constructor draws a fresh Guid on each call.
 */
using System;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Messages.Command;

public record ValidateOperationModeIntegrity(Guid RequesterId, OperationModeDescription OperationModeDescription, string DirectoryName)
{
    public ValidateOperationModeIntegrity(OperationModeDescription operationModeDescription, string directoryName) : this(
        Guid.NewGuid(), operationModeDescription, directoryName)
    {
    }
}
