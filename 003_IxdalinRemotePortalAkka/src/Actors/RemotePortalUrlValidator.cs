/*
 * Checks one remote portal URL and forwards a ValidatedRemotePortalUrl to its parent, carrying
 * either the URL or an error, then stops itself, so each instance serves one request.
 */
using System.Text.RegularExpressions;
using Akka.Actor;
using Akka.Event;
using Ixdalin.RemotePortal.Akka.Extensions;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;

namespace Ixdalin.RemotePortal.Akka.Actors;

public sealed class RemotePortalUrlValidator : ReceiveActor
{
    public const string Name = nameof(RemotePortalUrlValidator);

    private readonly Regex _httpsRegex = new Regex(@"^https:\/\/([\w-]+\.)+[\w-]+(\/[\w- .\/?%&=]*)?$");

    public RemotePortalUrlValidator()
    {
        var log = Context.GetLogger();
        Receive<ValidateRemotePortalUrl>(msg =>
        {
            log.ReceiveMessageInfo(Name, msg, Sender);
            if (string.IsNullOrWhiteSpace(msg.Url) || !_httpsRegex.IsMatch(msg.Url))
            {
                // Forward keeps the original requester as the sender.
                Context.Parent.Forward(new ValidatedRemotePortalUrl(msg.CorrelationId, new Exception("Remote portal URL is not valid")));
            }
            else
            {
                Context.Parent.Forward(new ValidatedRemotePortalUrl(msg.CorrelationId, msg.Url));
            }
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// Create Props for the RemotePortalUrlValidator Actor.
    /// </summary>
    /// <returns></returns>
    public static Props CreateProps() => Props.Create<RemotePortalUrlValidator>();
}
