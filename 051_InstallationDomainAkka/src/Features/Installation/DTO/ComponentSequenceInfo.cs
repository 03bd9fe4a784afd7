using Ixdalin.Foundation.Akka.Commands;

namespace InstallationDomain.Akka.Features.Installation.DTO;

/// <summary>
///     Class to serialize sequence information
/// </summary>
/// <param name="Component">Associated component</param>
/// <param name="Commands">Commands to run</param>
/// <param name="Executables">Executables to remove</param>
/// <param name="Service">The associated service.</param>
/// <param name="IsInstall">if set to <c>true</c> [is install].</param>
/// <param name="SelfUpdate">if set to <c>true</c> [self update].</param>
/// <param name="CurrentVersion">The current version.</param>
/// <param name="Reboot">Flag for reboot</param>
public record ComponentSequenceInfo(
    string Component,
    Sequence<ComponentCommand> Commands,
    string[] Executables,
    string? Service,
    bool IsInstall,
    bool SelfUpdate,
    string CurrentVersion,
    bool Reboot);
