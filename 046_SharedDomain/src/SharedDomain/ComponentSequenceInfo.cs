/*
 * Immutable record that bundles one component's command sequence with its executables, service,
 * version and the install, self-update and reboot flags.
 */
using Ixdalin.Foundation.Akka.Commands;
using SharedDomain.Messages.Commands;

namespace SharedDomain
{
    public record ComponentSequenceInfo(
        string Component,
        Sequence<ComponentCommand> Commands,
        string[]? Executables,
        string? Service,
        bool IsInstall,
        bool SelfUpdate,
        string? CurrentVersion,
        bool Reboot);
}
