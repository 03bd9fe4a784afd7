/*
 * Turns a ScoopExecutableCommand into a StartProcessWithRetry message keyed by the request id,
 * forwarding its executable, retry count and arguments together with a fixed set of boolean flags.
 */
using System;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;

namespace Ixdalin.Scoop.Akka.Features.Commands;

public static class StartProcessFactory
{
    public static StartProcessWithRetry CreateStartProcessWithoutWait(Guid requestId, ScoopExecutableCommand command)
    {
        return new StartProcessWithRetry(
            requestId,
            command.Value,
            command.RetryTimes,
            command.Arguments,
            true,
            false,
            false,
            true,
            true);
    }
}
