using Akka.Actor;
using Akka.Event;
using GARTEVO.Akka.Message.Commands;
using GARTEVO.Akka.Message.Events;
using Ixdalin.Foundation.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GARTEVO.Akka.Actors;

/// <summary>
/// Main Actor that have all logic for GARTEVO Actor
/// </summary>
public sealed class GARTEVOActor : ReceiveActor
{
    /// <summary>
    /// A failing request gets at most 11 attempts: the first try plus 10 retries.
    /// </summary>
    private const int N_MAX_RETRIES = 10;

    #region private_readonly
    private readonly EventStream _eventStream = Context.System.EventStream;
    private readonly Func<IActorRefFactory, IActorRef> _decryptActorMaker;
    /// <summary>
    /// Per requester: the current worker, the original command to resend, and the number of retries
    /// made so far.
    /// </summary>
    private readonly IDictionary<Guid, (IActorRef Actor, DecryptFile Message, int nRetries)> _decryptActors;
    private readonly ILoggingAdapter _log = Context.GetLogger();


    /// <summary>
    /// Commands arrive through the event stream. Worker replies come back by direct Tell.
    /// </summary>
    private readonly Type[] _topicsToSubscribe = new[] {
            typeof(DecryptFile)
        };

    #endregion

    #region public readonly
    /// <summary>
    /// Name of the Actor , useful when create actor in actor system
    /// </summary>
    public static string Name => "GARTEVOActor";

    /// <summary>
    /// Create all needed properties for the Actor
    /// </summary>
    public static Props CreateProps(Func<IActorRefFactory, IActorRef> decryptActorMaker) => Props.Create<GARTEVOActor>(decryptActorMaker);

    #endregion


    #region constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="GARTEVOActor"/> class.
    /// </summary>
    public GARTEVOActor(Func<IActorRefFactory, IActorRef> decryptActorMaker)
    {
        this._decryptActorMaker = decryptActorMaker;
        this._decryptActors = new Dictionary<Guid, (IActorRef , DecryptFile, int)>();
        
        Receive<DecryptFile>(
            msg =>
            {
                _log.Info("Received Decrypt File - " + msg.FullPath);
                HandleDecryptFile(msg);
            });
        // The two filtered handlers split replies by outcome, and each DecryptedFile matches
        // exactly one of them.
        Receive<DecryptedFile>(msg => msg.Info.IsError, msg =>
        {
            _log.Warning("Received Decrypted File (ERROR)");
            HandleDecryptedFileError(msg);
        });
        Receive<DecryptedFile>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info($"Received Decrypted File - {msg.Info.Ok.Cameras.Length} Cameras");
            HandleDecryptedFile(msg);
        });
    }
    #endregion

    #region protected_methods

    /// <summary>
    /// Receive Unhandled Actors, useful when extra actor is added
    /// </summary>
    protected override void Unhandled(object message)
    {
        // Does not call base, so unmatched messages are only logged at debug level.
        _log.Debug("Message Unhandled: " + message.GetType().Name);
    }

    /// <summary>
    /// Subscribe to message type From the Event Stream
    /// </summary>
    protected override void PreStart()
    {
        this._log.Debug("started.");
        // Subscribing here and unsubscribing in PostStop keeps the stream from delivering to a
        // stopped actor.
        _topicsToSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));
    }

    /// <summary>
    /// Unsubscribe from all message type From the Event Stream
    /// </summary>
    protected override void PostStop()
    {
        this._log.Debug("stopped.");
        _topicsToSubscribe.ForEach(topic => _eventStream.Unsubscribe(Self, topic));
    }

    /// <summary>
    /// Supervision Strategy
    /// </summary>
    protected override SupervisorStrategy SupervisorStrategy()
    {
        // Each worker exception restarts only that worker, with no limit on count or time window.
        // Every exception matches the first case.
        return new OneForOneStrategy(
            maxNrOfRetries: -1,
            withinTimeMilliseconds: -1,
            localOnlyDecider: ex =>
            {
                // Restart on any exception, else Escalate
                switch (ex)
                {
                    case Exception:
                        return Directive.Restart;

                    default:
                        return Directive.Escalate;
                }
            },
            loggingEnabled: false
        );

    }
    #endregion

    #region private_methods
    /// <summary>
    /// Handle Decrypt File to Actor
    /// </summary>
    private void HandleDecryptFile(DecryptFile msg)
    {
        var decryptActor = _decryptActorMaker(Context);
        // Add throws when the same RequesterId is still pending.
        this._decryptActors.Add(msg.RequesterId, (decryptActor, msg ,0));
        // Sent from inside the actor, so Self is the sender and the worker's reply comes back
        // here.
        decryptActor.Tell(msg);
    }

    /// <summary>
    /// Handle Decrypted File Errors to Actor
    /// </summary>
    private void HandleDecryptedFileError(DecryptedFile msg)
    {
        // Replies for unknown or already finished requesters are dropped.
        if (!this._decryptActors.TryGetValue(msg.RequesterId, out var states))
        {
            return;
        }
        //clean actor
        Context.Stop(states.Actor);

        // Only the last failure is published, so earlier errors never reach subscribers.
        if (states.nRetries >= N_MAX_RETRIES)
        {
            _log.Warning("Number maximum of retries reached. Give up.");
            this._decryptActors.Remove(msg.RequesterId);
            this._eventStream.Publish(msg);
            return;
        }

        // Waits 5 seconds before the next attempt. The wait blocks this actor, so other messages
        // queue until it ends.
        Task.Delay(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
        // Create Another
        var decryptActor = _decryptActorMaker(Context);
        // states is a copy of the tuple, so the new count only takes effect through the write
        // below.
        states.nRetries = states.nRetries + 1;
        // The new worker replaces the stopped one, so its reply is matched by the same
        // RequesterId.
        this._decryptActors[msg.RequesterId] = (decryptActor, states.Message, states.nRetries);
        decryptActor.Tell(states.Message);


    }

    /// <summary>
    /// Handle decrypted Files to Actor
    /// </summary>
    private void HandleDecryptedFile(DecryptedFile msg)
    {

        if (!this._decryptActors.TryGetValue(msg.RequesterId, out var states))
        {
            return;
        }
        _log.Debug($"Camera Sequence HTTP Response is completed successfully.");
        // Removed before publishing, so a late duplicate reply is dropped by the lookup above.
        this._decryptActors.Remove(msg.RequesterId);
        //clean actor
        Context.Stop(states.Actor);

        // The successful DecryptedFile is published unchanged to event stream subscribers.
        this._eventStream.Publish(msg);

    }
    #endregion
}
