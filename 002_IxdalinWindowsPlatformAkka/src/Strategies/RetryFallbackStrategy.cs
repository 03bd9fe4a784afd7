using Akka.Actor;
using Akka.Actor.Internal;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Exceptions;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;
using System;
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.Strategies
{
    /// <summary>
    /// Supervisor strategy that handles failures with a retry mechanism and 
    /// provides a fallback to send the processed event back to the parent actor.
    /// </summary>
    /// <typeparam name="T">The type of the processed event.</typeparam>
    /// <param name="maxNrOfRetries">The maximum number of retries allowed.</param>
    /// <param name="withinTimeMilliseconds">The timeframe in milliseconds in which the retries are allowed.</param>
    /// <param name="localOnlyDecider">A decider function to handle exceptions.</param>
    public class RetryFallbackStrategy<T>(int maxNrOfRetries, int withinTimeMilliseconds, Func<Exception, Directive> localOnlyDecider)
        : OneForOneStrategy(maxNrOfRetries, withinTimeMilliseconds, localOnlyDecider) where T : ProcessedEvent
    {
        /// <summary>
        /// Logs failures encountered by a child actor.
        /// </summary>
        /// <param name="context">The actor context.</param>
        /// <param name="child">The child actor that experienced the failure.</param>
        /// <param name="cause">The exception causing the failure.</param>
        /// <param name="directive">The directive applied to the failure.</param>
        protected override void LogFailure(IActorContext context, IActorRef child, Exception cause, Directive directive)
        {
            // Failures reaching this strategy are expected to be PlatformContextException; only
            // those with ShowError set are logged here.
            PlatformContextException ex = cause as PlatformContextException;

            if (ex != null && ex.ShowError)
            {
                Logging.GetLogger(context).Error(cause, "[{CorrelationId}][{ExecutionId}] Error output: ", ex.CorrelationId, ex.ExecutionId);
            }
        }

        /// <summary>
        /// Processes failures from child actors, applying retries or fallback logic if retries are exhausted.
        /// </summary>
        /// <param name="context">The actor context.</param>
        /// <param name="restart">Whether the child actor should restart.</param>
        /// <param name="child">The child actor that experienced the failure.</param>
        /// <param name="cause">The exception causing the failure.</param>
        /// <param name="stats">Restart statistics for the child actor.</param>
        /// <param name="children">A collection of child restart statistics.</param>
        public override void ProcessFailure(IActorContext context, bool restart, IActorRef child, Exception cause, ChildRestartStats stats, IReadOnlyCollection<ChildRestartStats> children)
        {
            // Other causes have no asker to answer, so only the base handling runs for them.
            if (cause is not PlatformContextException platformException)
            {
                base.ProcessFailure(context, restart, child, cause, stats, children);
                return;
            }

            // MaxNrOfRetriesCount counts restarts already used, so the log shows the upcoming
            // attempt. For example, with 3 allowed and 0 used it prints "Retrying 1 of 3". With 0
            // allowed, the first failure goes straight to the fallback.
            if (stats.MaxNrOfRetriesCount < MaxNumberOfRetries)
            {
                Logging.GetLogger(context).Error("[{CorrelationId}][{ExecutionId}] Retrying {MaxNrOfRetriesCount} of {MaxNumberOfRetries}...", platformException.CorrelationId, platformException.ExecutionId, (stats.MaxNrOfRetriesCount + 1), MaxNumberOfRetries);
            }
            else
            {
                Logging.GetLogger(context).Error("[{CorrelationId}][{ExecutionId}] Maximum retries reached", platformException.CorrelationId, platformException.ExecutionId);
                // Generate an output event with the PlatformContextException message
                T processedEvent = (T)Activator.CreateInstance(typeof(T), platformException.CorrelationId, platformException.ExecutionId, platformException.Message)!;
                // T must have a public constructor taking correlation id, execution id and message
                // in that order, or Activator.CreateInstance throws. The event is sent through the
                // context captured in the exception.
                platformException.Context.Sender.Forward(processedEvent);
            }

            // Base handling runs in both branches. Once the limit is exceeded, the base strategy
            // stops the child instead of restarting it.
            base.ProcessFailure(context, restart, child, cause, stats, children);
        }
    }
}
