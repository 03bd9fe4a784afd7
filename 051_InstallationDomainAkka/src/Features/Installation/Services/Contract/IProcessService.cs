/*
 * Contract for building ProcessSequence objects: command sequences from component info or from a
 * prepared Sequence<ComponentCommand>, a variant named NoWait, a start sequence for an executable,
 * and a reboot sequence after a delay.
 */
using Ixdalin.Foundation.Akka.Commands;
using InstallationDomain.Akka.Features.Installation.DTO;

namespace InstallationDomain.Akka.Features.Installation.Services.Contract;

public interface IProcessService
{
    ProcessSequence CreateCommandSequence(Guid correlationId, IEnumerable<ComponentSequenceInfo> sequenceComponents, TimeSpan timeout, TimeSpan startServiceTimeout);
    ProcessSequence CreateCommandSequence(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout);
    ProcessSequence CreateCommandSequenceNoWait(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout);
    ProcessSequence CreateStartSequence(Guid correlationId, TimeSpan timeout, string executable);
    ProcessSequence CreateRebootSequence(TimeSpan delay);
}
