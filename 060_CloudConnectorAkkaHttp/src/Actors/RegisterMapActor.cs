/*
 * Turns a RegisterDevice command into a POST to the register endpoint, then turns the HTTP outcome
 * into a DeviceRegistered event. The actor does not perform the call itself. It replies to the
 * sender with an HttpRequest, then handles incoming HttpRequestExecuted messages and tells each
 * sender a RegisterStatus. It keeps the requester id and sender of the latest command so that a
 * restart can still answer with UNKNOWN.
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

namespace CloudConnector.Akka.Http.Actors
{
  internal class RegisterMapActor : ReceiveActor
  {
    public const string NAME = "RegisterMapActor";
    public const string ENDPOINT = "register";

    private readonly ILogging _log;
    private readonly CloudConnectorHttpOptions _options;

    /// <summary>
    /// These are set only by RegisterDevice and overwritten by each one, so after overlapping
    /// commands they refer to the newest requester only.
    /// </summary>
    private Guid _requesterId;
    private IActorRef _sender = default!;

    public RegisterMapActor(CloudConnectorHttpOptions options)
    {
      _options = options.ThrowIfNull();
      _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

      Become(Ready);
    }

    public static Props CreateProps(CloudConnectorHttpOptions options) => Props.Create<RegisterMapActor>(options);

    /// <summary>
    /// This does not call base.Unhandled, so an unmatched message is only logged at debug level.
    /// That includes an HttpRequestExecuted whose response is neither ok nor error.
    /// </summary>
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
      // Runs when a handler throws. It tells the last stored sender UNKNOWN for the last stored
      // requester so that requester still gets a reply.
      DeviceRegistered deviceRegistered = new DeviceRegistered(_requesterId, RegisterStatus.UNKNOWN);
      _sender.Tell(deviceRegistered);
      base.PreRestart(cause, message);
    }

    private void Ready()
    {
      Receive<RegisterDevice>(msg =>
      {
        _log.Info(nameof(RegisterDevice), $"Requester: {msg.RequesterId}");

        _requesterId = msg.RequesterId;
        _sender = Sender;
        // Uri resolution keeps the base path only up to its last slash: a base ending in /api/
        // gives /api/register, but one ending in /api gives /register.
        string uri = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

        string data = JsonConvert.SerializeObject(msg.Data);
        HttpRequest httpRequest = new HttpRequest(msg.RequesterId, HttpRequestType.POST, uri, data);

        Sender.Tell(httpRequest);
      });

      Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
      {
        _log.Info(nameof(HttpRequestExecuted), "Http request executed success");

        Ixdalin.Http.Akka.ValueObject.HttpResponse httpResponse = msg.Response.Ok;
        DeviceRegistered deviceRegistered = new DeviceRegistered(msg.CorrelationId, RegisterStatus.SUCCESS);

        // Only status 200 counts as SUCCESS. Any other status, such as 201 or 409, is turned into
        // a RegisterStatus from its code and body by GetRegisterStatus.
        if (!httpResponse.StatusCode.Equals(200))
        {
          RegisterStatus registerStatus = RegisterStatus.GetRegisterStatus(httpResponse.StatusCode, httpResponse.Content);
          _log.Warning(nameof(HttpRequestExecuted), "Http request fail to execute - " + registerStatus.Name);
          deviceRegistered = new DeviceRegistered(msg.CorrelationId, registerStatus);
        }

        Sender.Tell(deviceRegistered);
      });

      Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
      {
        _log.Warning(nameof(HttpRequestExecuted), "Http request fail to execute");

        DeviceRegistered deviceRegistered = new DeviceRegistered(msg.CorrelationId, RegisterStatus.CLOUD_CONNECTOR_DOWN);

        Sender.Tell(deviceRegistered);
      });
    }
  }
}
