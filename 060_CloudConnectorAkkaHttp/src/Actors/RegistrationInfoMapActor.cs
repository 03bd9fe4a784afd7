/*
 * Turns a MapRegistrationInfo command into a GET for the remoteinfo endpoint and maps the reply
 * into a RegistrationInfoMapped event. Like the register actor, it hands the HttpRequest back to
 * the sender instead of calling out. It then turns each later HttpRequestExecuted into either
 * RegistrationData or an error code. The latest requester id and sender are stored only so
 * PreRestart can answer with UNKNOWN.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using CloudConnector.Akka.Http.Configurations;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;
using Newtonsoft.Json;
using Serilog.Core;
using System;
using CloudConnector.Akka.Payload;

namespace CloudConnector.Akka.Http.Actors
{
  internal class RegistrationInfoMapActor : ReceiveActor
  {
    public const string NAME = "RegistrationInfoMapActor";
    public const string ENDPOINT = "remoteinfo";

    private readonly ILogging _log;
    private readonly CloudConnectorHttpOptions _options;

    /// <summary>
    /// These are overwritten by every MapRegistrationInfo, so only the most recent requester is
    /// notified on restart.
    /// </summary>
    private Guid _requesterId;
    private IActorRef _sender = default!;

    public RegistrationInfoMapActor(CloudConnectorHttpOptions options)
    {
      _options = options.ThrowIfNull();
      _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

      Become(Ready);
    }

    public static Props CreateProps(CloudConnectorHttpOptions options) => Props.Create<RegistrationInfoMapActor>(options);

    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    protected override void PreStart()
    {
      _log.Debug("Started.");
      base.PreStart();
    }

    protected override void PostStop()
    {
      _log.Debug("Stopped.");
      base.PostStop();
    }

    protected override void PreRestart(Exception cause, object message)
    {
      // If a handler throws, for example because Newtonsoft.Json rejects a malformed body, the
      // last requester receives UNKNOWN before the actor restarts.
      RegistrationInfoMapped registrationInfoMapped = new RegistrationInfoMapped(_requesterId, RegistrationInfoErrorCode.UNKNOWN);
      _sender.Tell(registrationInfoMapped);
      base.PreRestart(cause, message);
    }

    private void Ready()
    {
      Receive<MapRegistrationInfo>(msg =>
      {
        _log.Info(nameof(MapRegistrationInfo), $"Requester: {msg.RequesterId}");

        _requesterId = msg.RequesterId;
        _sender = Sender;
        // The base path is kept only up to its last slash, so whether the configured Url ends in a
        // slash changes the final path.
        string uri = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

        HttpRequest httpRequest = new HttpRequest(msg.RequesterId, HttpRequestType.GET, uri);

        Sender.Tell(httpRequest);
      });

      Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
      {
        _log.Info(nameof(HttpRequestExecuted), "Http request executed success");

        Ixdalin.Http.Akka.ValueObject.HttpResponse httpResponse = msg.Response.Ok;

        // The event starts as DATA_UNAVAILABLE, so an ok response with any status other than 200
        // reports that code instead of CLOUD_CONNECTOR_DOWN.
        RegistrationInfoMapped registrationInfoMapped = new RegistrationInfoMapped(msg.CorrelationId, RegistrationInfoErrorCode.DATA_UNAVAILABLE);
        if (httpResponse.StatusCode.Equals(200))
        {
          RemoteInfoResponsePayload result = JsonConvert.DeserializeObject<RemoteInfoResponsePayload>(httpResponse.Content)!;
          // Each null-conditional step means a body lacking Remote_Thing, Attributes or
          // RemotePortal yields RegistrationData with a null RemoteId, not an error.
          registrationInfoMapped = new RegistrationInfoMapped(msg.CorrelationId,
            new ValueObject.RegistrationData(result.Remote_Thing?.Attributes?.RemotePortal?.RemoteId));
        }

        Sender.Tell(registrationInfoMapped);
      });

      // An error result maps to CLOUD_CONNECTOR_DOWN, while an ok result with a non-200 status
      // maps to DATA_UNAVAILABLE.
      Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
      {
        _log.Warning(nameof(HttpRequestExecuted), "Http request fail to execute");
        RegistrationInfoMapped registrationInfoMapped = new RegistrationInfoMapped(msg.CorrelationId, RegistrationInfoErrorCode.CLOUD_CONNECTOR_DOWN);

        Sender.Tell(registrationInfoMapped);
      });
    }
  }
}
