/*
 * Actor that requests the list of installed packages and relays the answer. In Ready it stores the
 * requester and correlation id, publishes the request through the peer-to-peer handler and
 * switches to Mapping. In Mapping it forwards the first reply whose correlation id matches, or
 * sends an error result when the idle timeout fires, then returns to Ready and clears the stored
 * requester and id.
 */
using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Ixdalin.SelreDor.SDK.Services.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Actors;

public class PackagesInstalledMapper : ReceiveActor
{
    public const string Name = "PackagesInstalledMapper";

    private readonly global::Akka.Event.ILoggingAdapter _log;
    private readonly ISelreDorPeerToPeerHandler _selredorHandler;

    private Guid _operationId;
    private IActorRef _sender;

    public PackagesInstalledMapper(ISelreDorPeerToPeerHandler selredorHandler)
    {
        ArgumentNullException.ThrowIfNull(selredorHandler);

        _selredorHandler = selredorHandler;
        _log = Context.GetLogger<SerilogLoggingAdapter>();
        BecomeReady();
    }

    public static Props CreateProps(ISelreDorPeerToPeerHandler selredorHandler)
    {
        return Props.Create<PackagesInstalledMapper>(selredorHandler);
    }

    /// <summary>
    /// If handling a request throws, the asker gets an error result that carries the exception
    /// before the actor restarts.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        switch (message)
        {
            case MapPackagesInstalled msg:
                var result = new MappedPackagesInstalled(msg.CorrelationId, cause);
                Sender.Tell(result);
                break;
        }

        base.PreRestart(cause, message);
    }

    /// <summary>
    /// While Mapping, new requests are unhandled, so only one mapping runs at a time.
    /// </summary>
    private void Ready()
    {
        Receive<MapPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _operationId = msg.CorrelationId;

            // Switching before publishing lets an immediate reply be matched by the Mapping
            // handler.
            Become(Mapping);
            _selredorHandler.PublishMessage(Context, msg, Self);
            SetReceiveTimeout(msg.Timeout);
        });
    }

    private void Mapping()
    {
        Receive<ReceiveTimeout>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, _operationId);
            // The error result reuses the stored correlation id so the requester can match it to
            // its request.
            var result = new MappedPackagesInstalled(_operationId, new Exception("Operation Timeout Expired"));
            _sender.Tell(result);

            BecomeReady();
        });
        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Replies for other correlation ids are dropped and the actor keeps waiting; since any
            // message restarts Akka's idle timer, such replies also delay the timeout.
            if (msg.CorrelationId != _operationId)
            {
                return;
            }

            // The timeout is cleared before forwarding so a late ReceiveTimeout does not reach the
            // idle actor.
            SetReceiveTimeout(null);
            _sender.Tell(msg);

            BecomeReady();
        });
    }

    private void BecomeReady()
    {
        _sender = Nobody.Instance;
        _operationId = Guid.Empty;
        Become(Ready);
    }
}
