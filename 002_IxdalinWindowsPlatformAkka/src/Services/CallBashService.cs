using Akka.Actor;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to execute Bash commands, extending the base CallService.
    /// </summary>
    public class CallBashService(IUntypedActorContext context) : CallService(context)
    {
    }
}
