namespace Ixdalin.Http.Akka.Actors;

using global::Akka.Actor;
using global::Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.Services.Contract;
using System;

/// <summary>
/// <see cref="EventStreamHttpActor"/> a parent <see cref="UntypedActor"/>.
/// </summary>
internal class EventStreamHttpActor : ReceiveActor
{
    #region members

    /// <summary>
    /// Const for <see cref="EventStreamHttpActor"/> name.
    /// </summary>
    public const string Name = nameof(EventStreamHttpActor);

    /// <summary>
    /// Instance of <see cref="ILoggingAdapter"/>.
    /// </summary>
    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Instance of <see cref="IHttpActorFactory"/>.
    /// </summary>
    private readonly IHttpActorFactory _actorFactory;

    /// <summary>
    /// An Array of <see cref="Type"/> topics to subscribe to.
    /// </summary>
    private readonly Type[] _topicsSubscribe = new[] { HttpRequest.TOPIC, HttpRequestSequence.TOPIC };

    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="EventStreamHttpActor"/> class.
    /// </summary>
    /// <param name="actorFactory">Instance of <see cref="IHttpActorFactory"/>.</param>
    public EventStreamHttpActor(IHttpActorFactory actorFactory)
    {
        ArgumentNullException.ThrowIfNull(actorFactory, nameof(actorFactory));

        _actorFactory = actorFactory;
        _log = Context.GetLogger();

        // Requests reach this actor through the event stream subscription made in PreStart, not
        // through direct Tells.
        Receive<HttpRequest>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            CreateWorkerToHandleRequest(nameof(HttpRequest), msg);
        });
        Receive<HttpRequestSequence>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            CreateWorkerToHandleRequest(nameof(HttpRequestSequence), msg);
        });
        // Sender here is the worker that produced the result, not the original requester.
        Receive<HttpRequestExecuted>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Results are republished by type. This actor subscribes only to the request topics,
            // so it never receives its own published results.
            PublishViaEventStream(Sender, msg);
        });
        Receive<HttpRequestSequenceExecuted>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            PublishViaEventStream(Sender, msg);
        });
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
        return Props.Create<EventStreamHttpActor>(actorFactory);
    }

    protected override void PreStart()
    {
        // Subscribing by message type means any publisher of HttpRequest or HttpRequestSequence
        // reaches this actor. It is done in PreStart so the subscription is tied to the actor's
        // lifecycle.
        _topicsSubscribe.ForEach(topic => Context.System.EventStream.Subscribe(Self, topic));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => Context.System.EventStream.Unsubscribe(Self, topic));

        base.PreStart();
    }

    /// <summary>
    /// Create a new actor '<see cref="ActorBase"/> ' to handle one specific request.
    /// If the request is the type '<see cref="HttpRequestSequence"/> a new actor
    /// '<see cref="HttpSequenceActor"/> will be create, otherwise one actor '<see cref="HttpActor"/>'
    /// will be create to process the request.
    /// </summary>
    /// <param name="msgType">The incoming message type to lead us to the proper worker.</param>
    /// <param name="msg">The incoming message to be logged into akka.net stream.</param>
    private void CreateWorkerToHandleRequest(string msgType, object msg)
    {
        var actorName = this.GetProperActorName(msgType);

        // Each incoming request gets a fresh worker created with this actor's Context, so the
        // worker's reply comes back here as an executed event.
        _actorFactory.CreateActor(actorName, Context).Tell(msg);
    }

    /// <summary>
    /// Publish notification via <see cref="EventStream"/>.
    /// </summary>
    /// <typeparam name="T">Generic parameter.</typeparam>
    /// <param name="worker">Instance of <see cref="IActorRef"/> to be stopped /System: [akka://foo/user/EventStreamHttpActor/HttpSequenceActor#-2114849015].</param>
    /// <param name="msg">Instance of msg to be published.</param>
    private static void PublishViaEventStream<T>(IActorRef worker, T msg)
    {
        // The workers shown never stop themselves. Stopping Sender here is what ends each worker
        // once its single result has arrived.
        Context.Stop(worker);

        //It doesn't matter the topic is not specified becasuse we are just using
        //the message type which is required.
        Context.System.EventStream.Publish(msg);
    }

    /// <summary>
    /// Get the proper actor name based on http request type.
    /// </summary>
    /// <param name="msgType">A message type.</param>
    /// <returns>The name of <see cref="HttpActor"/> or <see cref="HttpSequenceActor"/>, otherwise <see cref="string.Empty"/>.</returns>
    private string GetProperActorName(string msgType)
    {
        // The keys come from nameof on the message types, so renaming a message class keeps both
        // sides in step. Any other value maps to an empty name.
        return msgType switch
        {
            nameof(HttpRequest) => HttpActor.Name,
            nameof(HttpRequestSequence) => HttpSequenceActor.Name,
            _ => string.Empty,
        };
    }

    #endregion
}
