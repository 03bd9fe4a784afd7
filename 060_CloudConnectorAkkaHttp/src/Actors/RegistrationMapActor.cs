/*
 * Answers a FetchRegistrationStatus command with a GET HttpRequest for the register endpoint and
 * maps the resulting HttpRequestExecuted to a RegistrationStatusUpdated event. The status comes
 * from a substring search in the response body, not from parsing JSON. The latest requester id and
 * sender are kept so that PreRestart can reply UNKNOWN. Unlike the other mapping actors, it logs
 * nothing on start, on stop or per message.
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
using Serilog.Core;
using System;
using System.Diagnostics.CodeAnalysis;

namespace CloudConnector.Akka.Http.Actors
{
  internal class RegistrationMapActor : ReceiveActor
  {
    public const string NAME = "RegistrationMapActor";
    public const string ENDPOINT = "register";

    private readonly ILogging _log;
    private readonly CloudConnectorHttpOptions _options;

    /// <summary>
    /// Each FetchRegistrationStatus replaces these, so they hold only the newest request.
    /// </summary>
    private Guid _requesterId;
    private IActorRef _sender = default!;

    public RegistrationMapActor(CloudConnectorHttpOptions options)
    {
      _options = options.ThrowIfNull();
      _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

      Become(Ready);
    }

    public static Props CreateProps(CloudConnectorHttpOptions options) => Props.Create<RegistrationMapActor>(options);

    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    protected override void PreStart() => base.PreStart();

    protected override void PostStop() => base.PostStop();

    protected override void PreRestart(Exception cause, object message)
    {
      // Sent before a restart so that the last requester is not left without a status.
      RegistrationStatusUpdated registrationStatusUpdated = new RegistrationStatusUpdated(_requesterId, RegistrationStatus.UNKNOWN);
      _sender.Tell(registrationStatusUpdated);
      base.PreRestart(cause, message);
    }

    private void Ready()
    {
      Receive<FetchRegistrationStatus>(msg =>
      {
        _requesterId = msg.RequesterId;
        _sender = Sender;
        string uri = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

        HttpRequest httpRequest = new HttpRequest(msg.RequesterId, HttpRequestType.GET, uri);

        Sender.Tell(httpRequest);
      });

      Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
      {
        Ixdalin.Http.Akka.ValueObject.HttpResponse httpResponse = msg.Response.Ok;
        // The default is UNKNOWN. It remains for any non-200 status and for a 200 body that
        // contains neither marker.
        RegistrationStatusUpdated registrationStatusUpdated = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.UNKNOWN);
        if (httpResponse.StatusCode.Equals(200))
        {
          // Matching ignores only case: "Provisioned":TRUE gives REGISTERED, but "provisioned":
          // true with a space after the colon matches neither check and leaves UNKNOWN.
          if (httpResponse.Content.Contains("\"provisioned\":true", StringComparison.OrdinalIgnoreCase))
            registrationStatusUpdated = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.REGISTERED);

          // This is checked after the true marker, so a body containing both strings ends as
          // NOT_REGISTERED.
          if (httpResponse.Content.Contains("\"provisioned\":false", StringComparison.OrdinalIgnoreCase))
            registrationStatusUpdated = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.NOT_REGISTERED);
        }

        Sender.Tell(registrationStatusUpdated);
      });

      Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
      {
        // An error result always reports CLOUD_CONNECTOR_DOWN, with nothing read from the
        // response.
        RegistrationStatusUpdated registrationStatusUpdated = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.CLOUD_CONNECTOR_DOWN);

        Sender.Tell(registrationStatusUpdated);
      });
    }
  }
}
