/*
 * Stateless Akka actor that turns provisioning messages into mapped responses and replies to the
 * sender, carrying each request's correlation id through. Each handler builds a value object from
 * the message content, or a fresh request payload, and answers with the matching mapped event. If
 * a handler throws and the supervisor restarts the actor, PreRestart replies to the sender with a
 * response carrying the exception, so the requester is not left waiting.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Actors;

public class ProvisionMapper : ReceiveActor
{
    /// <summary>
    /// Name labels this actor in the log line written for each received message.
    /// </summary>
    public const string Name= "ProvisionMapper";

    private readonly ILoggingAdapter _log;

    /// <summary>
    /// constructor
    /// </summary>
    public ProvisionMapper()
    {
        _log = Context.GetLogger();
        
        Receive<MapConnectionInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            
            // If the EdgeConnection constructor throws, no reply is sent here; the reply then
            // comes from PreRestart, provided supervision restarts the actor.
            var edgeConnection = new EdgeConnection(msg.Content);
            var response = new MappedConnectionInfo(msg.CorrelationId, edgeConnection);
            Sender.Tell(response);
        });
        
        Receive<MapRequestPayload>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var edgeRequest = new EdgeRequest();
            var response = new MappedRequestPayload(msg.CorrelationId, edgeRequest.CreatePayload());
            Sender.Tell(response);
        });

        Receive<MapProvisionInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            
            var edgeProvision = new EdgeProvision(msg.Content);
            var response = new MappedProvisionInfo(msg.CorrelationId, edgeProvision);
            Sender.Tell(response);
        });
    }

    /// <summary>
    /// create Props for constructor
    /// </summary>
    public static Props CreateProps()
    {
        return Props.Create<ProvisionMapper>();
    }

    /// <summary>
    /// handle the faulty behavior 
    /// </summary>
    /// <param name="cause"></param>
    /// <param name="message"></param>
    protected override void PreRestart(Exception cause, object? message)
    {
        // A message of any other type, or a null message, matches no case and gets no reply.
        switch (message)
        {
            case MapConnectionInfo monoMapCache:
            {
                var response = new MappedConnectionInfo(monoMapCache.CorrelationId, cause);
                Sender.Tell(response);
                break;
            }
            case MapRequestPayload monoMapDeployment:
            {
                var response = new MappedConnectionInfo(monoMapDeployment.CorrelationId, cause);
                Sender.Tell(response);
                break;
            }
            case MapProvisionInfo monoMapApplication:
            {
                var response = new MappedProvisionInfo(monoMapApplication.CorrelationId, cause);
                Sender.Tell(response);
                break;
            }
        }
        
        // always finish on the end with base process
        base.PreRestart(cause,message);
    }
}
