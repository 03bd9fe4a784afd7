using SelreDor.UI.Akka.Contracts;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Represents a collected operation mode, containing status and version information.
/// </summary>
/// <param name="OperationMode">Gets the operation mode object.</param>
public record OperationModeCollected(OperationModeStatus OperationMode);
