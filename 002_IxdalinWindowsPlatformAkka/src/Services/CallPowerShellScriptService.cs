using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to execute PowerShell scripts, extending the base CallService.
    /// </summary>
    public class CallPowerShellScriptService(IUntypedActorContext context) : CallService(context)
    {
    }
}
