/*
 * Translates a device unregistration request into two HTTP DELETE calls and turns their outcome
 * into a DeviceUnregistered status. On UnregisterDevice it builds a request sequence from the
 * configured base URL and sends it back to the sender. The HttpRequestSequenceExecuted reply is
 * then matched by two handlers, each guarded by a predicate. Results go to the sender of the
 * executed message, while the latest requester is kept only so a restart can still answer it.
 */
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.ValueObject;
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Features.Register;

namespace CloudConnector.Akka.Http.Actors;

public class UnregisterMapper : ReceiveActor
{
    public const string Name = "UnregisterMapper";

    public const string ENDPOINT_CERTIFICATE = "certificate";
    public const string ENDPOINT_PROVISIONING = "provisioning";

    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly CloudConnectorHttpOptions _options;

    /// <summary>
    /// These hold the correlation id and sender of the most recent UnregisterDevice, which
    /// PreRestart uses for its reply; each new request overwrites them.
    /// </summary>
    private Guid _requesterId;
    private IActorRef _sender;

    public UnregisterMapper(CloudConnectorHttpOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        _options = options;

        Receive<UnregisterDevice>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _requesterId = msg.CorrelationId;
            _sender = Sender;

            string provisionResourceFullUrl =
                new Uri(new Uri(_options.Url), ENDPOINT_PROVISIONING).ToString();
            HttpRequest deleteProvisionRequest =
                new(msg.CorrelationId, HttpRequestType.DELETE, provisionResourceFullUrl);
            
            string clientCertificateResourceFullUrl =
                new Uri(new Uri(_options.Url), ENDPOINT_CERTIFICATE).ToString();
            HttpRequest deleteClientCertificateRequest =
                new(msg.CorrelationId, HttpRequestType.DELETE, clientCertificateResourceFullUrl);
            
            // The certificate deletion is listed before the provisioning deletion, and both
            // requests share the incoming correlation id.
            HttpRequestSequence sequence = new(msg.CorrelationId, 
                new[] { deleteClientCertificateRequest, deleteProvisionRequest });
            
            Sender.Tell(sequence);
        });
        // This handler is registered first, so a sequence containing any error response is caught
        // here and reported as CLOUD_CONNECTOR_DOWN without looking at status codes.
        Receive<HttpRequestSequenceExecuted>(
                msg => msg.Responses.Any(response => response.Response.IsError),
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    var unregisterResult = new DeviceUnregistered(msg.CorrelationId, UnregisterStatus.CLOUD_CONNECTOR_DOWN);

                    Sender.Tell(unregisterResult);
                });
        Receive<HttpRequestSequenceExecuted>(
            msg => msg.Responses.All(response => response.Response.IsOk), msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var unregisterDeviceStatus = UnregisterStatus.SUCCESS;
                // Successful transport results are still checked by status code, and only 200
                // counts as success. Any other code is mapped from its code and content, and the
                // reply is sent at the first failure.
                var provisioningResponse =  msg.Responses.First().Response.Ok;

                if (!provisioningResponse.StatusCode.Equals(200))
                {
                    unregisterDeviceStatus = UnregisterStatus
                        .GetUnregisterStatus(provisioningResponse.StatusCode, provisioningResponse.Content);
                    
                    _log.Warning("Http request fail to execute - " + unregisterDeviceStatus.Name);
                    
                    var result = new DeviceUnregistered(msg.CorrelationId, unregisterDeviceStatus);
                    
                    Sender.Tell(result);
                    
                    return;
                }
                
                // The last response is checked only after the first one returned 200.
                var certificatedResponse =  msg.Responses.Last().Response.Ok;
                
                if (!certificatedResponse.StatusCode.Equals(200))
                {
                    unregisterDeviceStatus = UnregisterStatus
                        .GetUnregisterStatus(certificatedResponse.StatusCode, certificatedResponse.Content);
                    
                    _log.Warning("Http request fail to execute - " + unregisterDeviceStatus.Name);
                    
                    var result = new DeviceUnregistered(msg.CorrelationId, unregisterDeviceStatus);
                    
                    Sender.Tell(result);
                    
                    return;
                }
                
                var requestResult = new DeviceUnregistered(msg.CorrelationId, UnregisterStatus.SUCCESS);
                
                Sender.Tell(requestResult);
            });
    }
    
    public static Props CreateProps(CloudConnectorHttpOptions options)
    {
        return Props.Create<UnregisterMapper>(options);
    }

    /// <summary>
    /// On restart, UNKNOWN is reported to the most recent requester so it still gets an answer for
    /// the message that failed.
    /// </summary>
    protected override void PreRestart(Exception? cause, object? message)
    {
        var response = new DeviceUnregistered(_requesterId, UnregisterStatus.UNKNOWN);
        _sender.Tell(response);
        base.PreRestart(cause, message);
    }
}
