using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to execute Netsh commands, extending the base CallService.
    /// </summary>
    public class CallNetshService(IUntypedActorContext context) : CallService(context)
    {
    }
}
