namespace Ixdalin.Http.Akka.Actors;

using global::Akka.Actor;
using global::Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.Services.Contract;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// <see cref="HttpSequenceActor"/> a sequential <see cref="UntypedActor"/>.
/// </summary>
public class HttpSequenceActor : ReceiveActor
{
    #region members

    /// <summary>
    /// Const for <see cref="HttpSequenceActor"/> name.
    /// </summary>
    public const string Name = nameof(HttpSequenceActor);

    /// <summary>
    /// Instance of <see cref="ILoggingAdapter"/>.
    /// </summary>
    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Instance of <see cref="IHttpActorFactory"/>.
    /// </summary>
    private readonly IHttpActorFactory _actorFactory;

    /// <summary>
    /// <see cref="Queue{T}"/> of <see cref="HttpRequest"/>.
    /// </summary>
    private readonly Queue<HttpRequest> _requests;

    /// <summary>
    /// <see cref="IList{T}"/> of <see cref="HttpRequestExecuted"/>.
    /// </summary>
    private readonly IList<HttpRequestExecuted> _responses;

    /// <summary>
    /// Instance of <see cref="IActorRef"/> sender.
    /// </summary>
    private IActorRef _sender;

    /// <summary>
    /// <see cref="Guid"/> to keep track of incoming message.
    /// </summary>
    private Guid _correlationId;

    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpSequenceActor"/> class.
    /// </summary>
    /// <param name="actorFactory">Instance of <see cref="IHttpActorFactory"/>.</param>
    public HttpSequenceActor(IHttpActorFactory actorFactory)
    {
        ArgumentNullException.ThrowIfNull(actorFactory, nameof(actorFactory));

        _actorFactory = actorFactory;
        _log = Context.GetLogger();
        _responses = new List<HttpRequestExecuted>();
        _requests = new Queue<HttpRequest>();

        Become(Ready);
    }

    #endregion

    #region methods

    /// <summary>
    /// Create the actor <see cref="Props"/>.
    /// </summary>
    /// <param name="actorFactory">Instance of <see cref="IHttpActorFactory"/>.</param>
    /// <returns>A new instance of <see cref="Props"/>.</returns>
    public static Props CreateProps(IHttpActorFactory actorFactory)
    {
        return Props.Create<HttpSequenceActor>(actorFactory);
    }

    /// <summary>
    /// Ready when it will process a <see cref="HttpRequestSequence"/> message and change state to
    /// '<see cref="Executing"/>.
    /// '.
    /// </summary>
    private void Ready()
    {
        Receive<HttpRequestSequence>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // The requester is captured now, because later Senders are worker actors.
            _sender = Sender;
            _correlationId = msg.CorrelationId;

            // An empty sequence is answered immediately with an empty result, with no worker
            // created.
            if (!msg.Requests.Any())
            {
                this.RetrieveResponsesToSender();

                return;
            }

            msg.Requests.ForEach(request => _requests.Enqueue(request));

            Become(Executing);

            // The first request goes through Self, so the Executing handler creates its worker.
            // Later requests are dispatched only after the previous result arrives, so requests
            // never overlap.
            var request = _requests.Dequeue();

            Self.Tell(request);
        });
    }

    /// <summary>
    /// Excuting when it is waiting all HTTP to came back.
    /// </summary>
    private void Executing()
    {
        Receive<HttpRequest>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // One new HttpActor is created per request, and its reply returns to this actor.
            _actorFactory.CreateActor(HttpActor.Name, Context).Tell(msg);
        });
        // The first error ends the sequence. The failed result is the last item in the responses.
        Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Workers do not stop themselves, so each one is stopped as soon as its result
            // arrives.
            Context.Stop(Sender);

            _responses.Add(msg);

            _requests.Clear();

            this.RetrieveResponsesToSender();
        });
        Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            Context.Stop(Sender);

            _responses.Add(msg);

            // An empty queue means every request has succeeded.
            if (_requests.Count == 0)
            {
                this.RetrieveResponsesToSender();

                return;
            }

            var request = _requests.Dequeue();

            Self.Tell(request);
        });
    }

    /// <summary>
    /// The last step of <see cref="HttpSequenceActor"/>, retrieving all responses to the sender.
    /// </summary>
    private void RetrieveResponsesToSender()
    {
        // Replies go to the requester captured in Ready, together with the accumulated results in
        // the order they were executed.
        _sender.Tell(new HttpRequestSequenceExecuted(_correlationId, _responses.ToList()));

        _responses.Clear();

        Become(Ready);
    }
    #endregion
}
