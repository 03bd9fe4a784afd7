using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Represents a message indicating that an operation mode has been persisted, including the outcome of the persistence operation.
/// </summary>
/// <param name="Outcome">A non-null Result object containing the persistence number value.</param>
public sealed record OperationModePersisted(Result<string, Exception> Outcome);
