/*
 * Command carrying an operation mode description, a directory name and a requester id; the
 * two-argument constructor fills that id with a new Guid every time.
 */
using System;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Messages.Command;

public record ValidatePackageDescriptionIntegrity(Guid RequesterId, OperationModeDescription OperationModeDescription, string DirectoryName)
{
    public ValidatePackageDescriptionIntegrity(OperationModeDescription operationModeDescription, string directoryName) :
        this(Guid.NewGuid(), operationModeDescription, directoryName)
    {
    }
}
