/*
 * Coordinates two jobs for requests that arrive on the actor system's event stream: mapping DMS
 * things, and running command sequences once certificate data has been fetched. A MapDMSInfo moves
 * the actor from Ready into GettingDMSInfo. It hands the request to a fresh map child and waits up
 * to 25 seconds for a MappedDMSInfo, whose camera subset is republished on the event stream. A
 * DMSCommandSequence is stored while a certificate child is asked for a CertificateInfoResult. The
 * reply and the stored batch are then combined into a sequence carrying DMSInfo for a new process
 * child. Children are built through the injected factories and stopped once their answer arrives.
 */
using System;
using System.Collections.Generic;

using Akka.Actor;
using Akka.Event;

using Ixdalin.Foundation.Collections.Generic;

using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Messages.Queries;
using DMS.Akka.Services.Interfaces;

namespace DMS.Akka.Actors;

public sealed class DMSActor : ReceiveActor
{
    private readonly IDMSMapService _dmsMapService;
    /// <summary>
    /// The factories receive Context, so each actor they build is a child of this one and falls
    /// under SupervisorStrategy.
    /// </summary>
    private readonly Func<IActorRefFactory, IActorRef> _dmsMapActorMaker;
    private readonly Func<IActorRefFactory, IActorRef> _dmsProcessActorMaker;
    private readonly Func<IActorRefFactory, IActorRef> _dmsCertificateActorMaker;
    private IActorRef _dmsMapActor;
    private IActorRef _dmsProcessActor;
    private IActorRef _dmsCertificateActor;
    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly EventStream _eventStream = Context.System.EventStream;
    private readonly Type[] _topicsToSubscribe = new[] { typeof(MapDMSInfo), typeof(DMSCommandSequence) };
    /// <summary>
    /// Holds the latest batch received. HandleCertificateInfo pairs it with the certificate reply,
    /// which is why replies from replaced certificate children are dropped.
    /// </summary>
    private DMSCommandSequence _dmsCommandSequence;

    public DMSActor(IDMSMapService dmsMapService,
        Func<IActorRefFactory, IActorRef> dmsMapActorMaker,
        Func<IActorRefFactory, IActorRef> dmsProcessActorMaker,
        Func<IActorRefFactory, IActorRef> dmsCertificateActorMaker)
    {
        (_dmsMapService, _dmsMapActorMaker, _dmsProcessActorMaker, _dmsCertificateActorMaker) =
            (dmsMapService, dmsMapActorMaker, dmsProcessActorMaker, dmsCertificateActorMaker);

        // Installs the idle handlers before any message is processed. Become replaces rather than
        // stacks behaviours, so each switch below swaps the whole handler set.
        Become(Ready);
    }

    public static string Name => nameof(DMSActor);

    public static Props CreateProps(IDMSMapService dmsMapService,
        Func<IActorRefFactory, IActorRef> dmsMapActorMaker,
        Func<IActorRefFactory, IActorRef> dmsProcessActorMaker,
        Func<IActorRefFactory, IActorRef> dmsCertificateActorMaker) =>
        Props.Create<DMSActor>(dmsMapService, dmsMapActorMaker, dmsProcessActorMaker, dmsCertificateActorMaker);

    /// <summary>
    /// Messages that no current behaviour matches, such as MappedDMSInfo while in Ready, are only
    /// logged at debug level.
    /// </summary>
    protected override void Unhandled(object message) => _log.Debug($"Message Unhandled: {message.GetType().Name}");

    protected override void PreStart()
    {
        _log.Debug("started.");

        // Subscribing here lets MapDMSInfo and DMSCommandSequence reach this actor when anyone
        // publishes them. MappedDMSInfo is published here but not subscribed, so the actor never
        // receives its own output.
        _topicsToSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));
    }

    protected override void PostStop()
    {
        _log.Debug("stopped.");

        _topicsToSubscribe.ForEach(topic => _eventStream.Unsubscribe(Self, topic));
    }

    protected override SupervisorStrategy SupervisorStrategy()
    {
        // Passing -1 for both the retry count and the time window means there is no restart limit,
        // and the final false turns off the strategy's failure logging. A failing child is
        // restarted alone, and its siblings keep running.
        return new OneForOneStrategy(
            -1, -1,
            ex =>
                ex switch
                {
                    Exception => Directive.Restart,
                    _ => Directive.Escalate
                },
            false);
    }

    private void Ready()
    {
        Receive<MapDMSInfo>(msg =>
        {
            _log.Info("MapDMSInfo", $"Requester: {msg.RequesterId}");
            HandleMapDMSInfo(msg);
        });

        ReceiveCommandSequences();
    }

    /// <summary>
    /// Command sequences, certificate results and batch completions, handled alike in Ready and
    /// while waiting for DMS info.
    /// </summary>
    private void ReceiveCommandSequences()
    {
        Receive<DMSCommandSequence>(msg =>
        {
            _log.Info("DMSCommandSequence", $"Requester: {msg.RequesterId}");
            HandleDMSCommandSequence(msg);
        });

        Receive<CertificateInfoResult>(msg =>
        {
            _log.Info("CertificateInfoResult", $"Requester: {msg.RequesterId}");
            HandleCertificateInfo(msg);
        });

        Receive<DMSCommandSequenceExecuted>(msg =>
        {
            _log.Info("DMSCommandSequenceExecuted", $"Requester: {msg.RequesterId}");
            HandleDMSCommandSequenceExecuted();
        });
    }

    /// <summary>
    /// While waiting, command sequences, certificate results and batch completions are handled
    /// as in Ready, without ending the mapping wait.
    /// </summary>
    private void GettingDMSInfo()
    {
        Receive<MapDMSInfo>(msg =>
        {
            _log.Debug("New MapDMSInfo message received. Aborting current operation.");
            HandleMapDMSInfoWhileWaitingForAnswer(msg);
        });

        ReceiveCommandSequences();

        // Predicates on the Result split success and failure into separate handlers. On failure
        // the map child is stopped and the actor returns to Ready without publishing anything.
        Receive<MappedDMSInfo>(msg => msg.Info.IsError, msg =>
        {
            SetReceiveTimeout(null);
            _log.Error("Error Getting DMS Things.");
            Context.Stop(_dmsMapActor);
            Become(Ready);
        });

        Receive<MappedDMSInfo>(msg => msg.Info.IsOk, msg =>
        {
            _log.Debug("I Have All DMS Things.");
            HandleMappedDMSInfo(msg);
        });

        // Akka sends ReceiveTimeout only when no message of any kind arrived for the set time, so
        // a command sequence or certificate reply received during the wait restarts the 25-second
        // countdown.
        Receive<ReceiveTimeout>(msg =>
        {
            Context.SetReceiveTimeout(null);
            _log.Error("Timeout Getting DMS Things.");
            Context.Stop(_dmsMapActor);
            Become(Ready);
        });
    }

    private void HandleMapDMSInfo(MapDMSInfo msg)
    {
        // Stops any earlier map and process children so that only one mapping runs at a time.
        // Certificate children are left running.
        ResetChildActor();

        Become(GettingDMSInfo);

        _dmsMapActor = _dmsMapActorMaker(Context);
        _dmsMapActor.Tell(msg);
        // Armed after the child is told, so a mapping that never answers ends in the
        // ReceiveTimeout handler of GettingDMSInfo.
        Context.SetReceiveTimeout(TimeSpan.FromSeconds(25));
    }

    private void HandleMappedDMSInfo(MappedDMSInfo msg)
    {
        SetReceiveTimeout(null);

        Context.Stop(_dmsMapActor);

        // Only cameras are kept from the mapped things before the result is republished under the
        // same requester id.
        IEnumerable<Thing> things = _dmsMapService.GetCamerasOnly(msg.Info.Ok);

        _eventStream.Publish(new MappedDMSInfo(msg.RequesterId, things));

        Become(Ready);
    }

    private void HandleDMSCommandSequence(DMSCommandSequence msg)
    {
        // A running mapping child is left alone, so a sequence taken during the mapping wait does
        // not end it. An earlier process or certificate child is stopped.
        if (_dmsProcessActor != null)
        {
            Context.Stop(_dmsProcessActor);
        }

        if (_dmsCertificateActor != null)
        {
            Context.Stop(_dmsCertificateActor);
        }

        _dmsCommandSequence = msg;

        _dmsCertificateActor = _dmsCertificateActorMaker(Context);
        // PipeTo sets the certificate child as the sender of the piped reply, which lets
        // HandleCertificateInfo tell a current reply from a stale one. A failed ask arrives as a
        // failure message that no handler matches, so it only reaches Unhandled.
        _dmsCertificateActor.Ask<CertificateInfoResult>(new FetchCertificateInfo(msg.RequesterId))
            .PipeTo(Self, _dmsCertificateActor);
    }

    private void HandleCertificateInfo(CertificateInfoResult msg)
    {
        // The answering child is stopped first, whether or not its reply is still wanted.
        Context.Stop(Sender);

        // A reply from a certificate child replaced by a newer sequence is not for the stored batch.
        if (!Sender.Equals(_dmsCertificateActor))
        {
            return;
        }

        // A failed certificate lookup still yields DMSInfo, built from null, so the batch runs
        // either way.
        DMSInfo dmsInfo = msg.Info.IsOk ? _dmsMapService.GetDmsInfo(msg.Info.Ok) : _dmsMapService.GetDmsInfo(null);

        _dmsProcessActor = _dmsProcessActorMaker(Context);
        // The stored batch is rebuilt with DMSInfo attached, using the three-argument constructor,
        // which rejects a null DMSInfo.
        _dmsProcessActor.Tell(new DMSCommandSequence(_dmsCommandSequence.RequesterId,
            _dmsCommandSequence.Messages, dmsInfo));
    }

    private void HandleDMSCommandSequenceExecuted()
    {
        Context.Stop(_dmsProcessActor);
    }

    private void HandleMapDMSInfoWhileWaitingForAnswer(MapDMSInfo msg)
    {
        Context.SetReceiveTimeout(null);

        Become(Ready);

        // Resending after the switch to Ready lets the Ready handler restart mapping through
        // HandleMapDMSInfo. Its ResetChildActor call stops the map child of the aborted wait.
        Self.Tell(msg);
    }

    private void ResetChildActor()
    {
        if (_dmsMapActor != null)
        {
            Context.Stop(_dmsMapActor);
        }

        if (_dmsProcessActor != null)
        {
            Context.Stop(_dmsProcessActor);
        }
    }
}
