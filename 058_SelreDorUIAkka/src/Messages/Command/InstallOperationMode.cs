/*
 * Positional record carrying the operation mode item to install.
 */
namespace SelreDor.UI.Akka.Messages.Command;

using DTO;

public record InstallOperationMode(OperationModeItem OperationModeItem);
