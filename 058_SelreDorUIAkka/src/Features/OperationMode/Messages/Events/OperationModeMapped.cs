using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Represents a message indicating that an operation mode has been mapped, including the outcome of the mapping operation.
/// </summary>
/// <param name="Outcome">A non-null Result object containing the string value that represents the string from the the app settings file.</param>
public sealed record OperationModeMapped(Result<string, Exception> Outcome);
