using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to execute PowerShell commands, extending the base CallService.
    /// </summary>
    public class CallPowerShellService(IUntypedActorContext context) : CallService(context)
    {
    }
}
