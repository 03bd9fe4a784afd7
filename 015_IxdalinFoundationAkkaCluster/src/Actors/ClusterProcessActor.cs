/*
 * Runs one process sequence at a time for the cluster, switching between two receive states. In
 * the ready state a ProcessSequence from the mediator starts a child ProcessActor and asks it for
 * a ProcessSequenceExecuted. The reply, or a synthesized error result if the ask fails, is piped
 * back to this actor. In the processing state that result is published on the
 * "ProcessSequenceExecuted" topic and the actor returns to the ready state. Subscriptions are
 * added in PreStart and removed in PostStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.Cluster.Commands;
using Ixdalin.Foundation.Akka.Cluster.Events;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Collections.Generic;
using Collection = Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Cluster.Actors
{
    public class ClusterProcessActor : ReceiveActor
    {
        public const string Name = "ClusterProcessActor";

		private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private IActorRef _processActor;

        /// <summary>
        /// The actor subscribes to both topics, including the one it publishes its own results to.
        /// </summary>
        private readonly IEnumerable<string> topicsSubscribe = new List<string> { "ProcessSequence", "ProcessSequenceExecuted" };
        
		#region Constructors
        public ClusterProcessActor()
		{
            _log = Context.GetLogger();
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Become(ReadyToProcess);            
        }
        #endregion

        public static Props CreateProps() => Props.Create<ClusterProcessActor>();

		#region Methods
        protected override void PreStart()
		{
            _log.Debug("Started.");
            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Subscribe(topic, Self));
            });
        }

        protected override void PostStop()
		{
            _log.Debug("Stopped.");
            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Unsubscribe(topic, Self));
            });
        }

        private void ReadyToProcess()
		{
            // ProcessSequence is handled only here, so a second sequence that arrives while one is
            // running finds no handler and goes unhandled.
            Receive<ProcessSequence>(msg =>
            {
                _log.Info("====================================================================================================================================================== SEQUENCE RECEIVED");
                Become(ProcessingSequence);
                // The ask timeout is the sum of the per-message timeouts. For example, messages
                // with timeouts of 2s and 3s give 5s.
                var timeOut = msg.Messages.Select(pc=>pc.Timeout).Aggregate(TimeSpan.Zero, (lhs, rhs) => lhs + rhs);

                _processActor = Context.ActorOf<ProcessActor>();
                // PipeTo sends a successful reply to Self. Any failure of the ask, not only a
                // timeout, is turned by handleTimeout into a result that follows the same path.
                _processActor.Ask<ProcessSequenceExecuted>(msg, timeOut).PipeTo(Self, null, null, 
                    ex => handleTimeout(ex));
			});
		}

        private void ProcessingSequence()
		{
            Receive<ProcessSequenceExecuted>(msg =>
            {
                _log.Info("====================================================================================================================================================== SEQUENCE EXECUTED ");
                // The mediator publishes the result to every subscriber of the topic, and this
                // actor is one of them.
                _mediator.Tell(new Publish("ProcessSequenceExecuted", msg));
                
                Become(ReadyToProcess);
            });
		}
        

        /// <summary>
        /// Wraps the failure in a single error result with code 408. It uses the inner exception
        /// when there is one, so the cluster always receives a ProcessSequenceExecuted even when
        /// the child never answers.
        /// </summary>
        private object handleTimeout(Exception ex)
        {
            _log.Warning("Ask Timeout Exceeded");
            var results = new List<Result<ProcessExecuted, ProcessError>>();
            var error = new ProcessError((ex.InnerException ?? ex).ToString(), 408);
            results.Add(Result.Error<ProcessExecuted, ProcessError>(error));
            return new ProcessSequenceExecuted(results);
        }
        #endregion
    }
}
