namespace DIP.Akka.Messages.Commands;

/// <summary>
/// Modes other than GARTEVO, VRM or iSCSI are ignored by OperationModeService.
/// </summary>
public record PersistDipOperationMode(Guid RequesterId, string OperationMode)
{
    public PersistDipOperationMode(string operationMode) : this(Guid.NewGuid(), operationMode)
    {
    }
}
