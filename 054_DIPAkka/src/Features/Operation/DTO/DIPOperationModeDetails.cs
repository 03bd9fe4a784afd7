/*
 * An immutable record that carries an operation mode as a single string.
 */
namespace DIP.Akka.Features.Operation.DTO;

public record DIPOperationModeDetails(string OperationMode);
