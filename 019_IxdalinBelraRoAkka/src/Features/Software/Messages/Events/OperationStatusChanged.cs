using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;

/// <summary>
/// Represents a message indicating a change in the status of a software operation.
/// </summary>
/// <remarks>This message is immutable and is typically used to communicate updates about an ongoing operation, including its current
/// status, progress, and any associated software package information.</remarks>
/// <param name="CorrelationId">The <see cref="Guid"/> identifier of the Command that issued  the Operation</param>
/// <param name="OperationCorrelationId">The <see cref="Guid"/> identifier of the operation.</param>
/// <param name="Status">The current status of the operation. <see cref="BelraRoperationStatus"/></param>
/// <param name="SenderMessage">A human-readable message providing details about the operation's status.</param>
/// <param name="StatusCode">A machine-readable code representing the status of the operation. <see cref="StatusCode"/></param>
/// <param name="PackageName">The name of the software package associated with the operation. Can be null or empty if not applicable.</param>
/// <param name="PackageVersion">The version of the software package associated with the operation. Can be null or empty if not applicable.</param>
/// <param name="Progress">An integer representing the progress of the operation, expressed as a percentage.</param>
public sealed record OperationStatusChanged(Guid CorrelationId,
  string OperationCorrelationId,
  BelraRoperationStatus Status,
  string SenderMessage,
  BelraRoStatusCode StatusCode,
  string PackageName,
  string PackageVersion,
  int Progress) : MessageIdentifiable<Guid>(CorrelationId)
{
  /// <summary>
  /// The topic equals the type name, so renaming the record changes the topic publishers and
  /// subscribers use. Being static, it is not part of record equality. Equality compares every
  /// positional value, including both CorrelationId and OperationCorrelationId, so two updates
  /// differing only in Progress are unequal.
  /// </summary>
  public static readonly string TOPIC = nameof(OperationStatusChanged);
}
