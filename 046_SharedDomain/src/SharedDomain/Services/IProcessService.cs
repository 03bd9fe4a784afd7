/*
 * Builds ProcessSequence values: from component sequence infos with a service start timeout, from
 * a Sequence of component commands with or without waiting, for starting one executable, and for a
 * reboot after a delay.
 */
using Ixdalin.Foundation.Akka.Commands;
using SharedDomain.Messages.Commands;
using System;
using System.Collections.Generic;

namespace SharedDomain.Services
{
    public interface IProcessService
    {
        ProcessSequence CreateCommandSequence(Guid requestid, Timeout timeout, 
                                              IEnumerable<ComponentSequenceInfo> sequenceComponents,
                                              TimeSpan startServiceTimeout);
        ProcessSequence CreateCommandSequence(Guid requestid, Sequence<ComponentCommand> sequence, Timeout timeout);

        ProcessSequence CreateCommandSequenceNoWait(Guid requestId, Sequence<ComponentCommand> sequence, Timeout timeout);
        ProcessSequence CreateStartSequence(Guid requestid, Timeout timeout, string executable);
        ProcessSequence CreateRebootSequence(TimeSpan delay);
    }
}
