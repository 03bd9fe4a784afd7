/*
 * Fixes Sequence to ProcessCommand, so every message is a process command; the base copies them.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public class ProcessSequence
        : Sequence<ProcessCommand>
    {
        public ProcessSequence(IEnumerable<ProcessCommand> messages)
            : base(messages)
        {

        }
    }
}
