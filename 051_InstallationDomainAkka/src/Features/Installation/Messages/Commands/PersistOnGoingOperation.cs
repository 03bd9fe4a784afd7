/*
 * Command carrying an OperationDetails under a Guid correlation id; the constructor throws on a
 * null operation, so Operation is never null, and TOPIC equals the type name.
 */
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

public record PersistOnGoingOperation : MessageIdentifiable<Guid>, IEquatable<PersistOnGoingOperation>
{
    public PersistOnGoingOperation(Guid correlationId, OperationDetails operation) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(operation);

        Operation = operation;
    }

    public OperationDetails Operation { get; }

    public static readonly string TOPIC = nameof(PersistOnGoingOperation);
}
