using SelreDor.UI.Akka.Features.OperationMode.DTOs;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;

/// <summary>
/// Installs a specific operation mode.
/// </summary>
/// <param name="OperationModeItem">Operation mode information.</param>
public sealed record InstallOperationMode(OperationModeItem OperationModeItem);
