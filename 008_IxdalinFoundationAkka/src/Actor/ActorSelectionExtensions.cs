/*
 * Turns Akka actor-selection resolution into tasks that report success or failure as an Opt or a
 * Result value instead of an exception. The first two methods wrap ResolveOne in Task.Run and map
 * the continuation's status. The generic overload awaits directly and substitutes an error built
 * by the caller.
 */
using Akka.Actor;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ixdalin.Foundation.Akka.Actor
{
    public static class ActorSelectionExtensions
    {
        /// <summary>
        /// Returns the last path element as text, or null for an empty path.
        /// </summary>
        public static string? GetActorName(this ActorSelection selection) => selection.Path.LastOrDefault()?.ToString();

        public static Task<Opt<IActorRef>> ResolveOneAsOpt(this ActorSelection actorSelection, TimeSpan timeout)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Task.Run unwraps this inner task; a faulted or cancelled resolution maps to
                    // None.
                    return actorSelection.ResolveOne(timeout).ContinueWith(
                         t => t.Status == TaskStatus.RanToCompletion ? Opt.Some(t.Result) : Opt.None<IActorRef>());
                }
                catch
                {
                    // Covers ResolveOne throwing before it returns a task.
                    return Task.Run(() => Opt.None<IActorRef>());
                }
            });
        }
        
        public static Task<Result<IActorRef, Exception>> ResolveOneAsResult(this ActorSelection actorSelection, TimeSpan timeout)
        {
            return Task.Run(() =>
            {
                try
                {
                    // A faulted task's Exception is an AggregateException wrapping the cause.
                    return actorSelection.ResolveOne(timeout).ContinueWith(
                         t => t.Status == TaskStatus.RanToCompletion ? Result.Ok<IActorRef, Exception>(t.Result) : Result.Error<IActorRef, Exception>(t.Exception!));
                }
                catch(Exception exc)
                {
                    return Task.Run(() => Result.Error<IActorRef, Exception>(exc));
                }
            });
            
        }

        public static async Task<Result<IActorRef, TError>> ResolveOneAsResult<TError>(this ActorSelection actorSelection, Func<TError> error, TimeSpan timeout)
        {
            try
            {
                return Result.Ok<IActorRef, TError>(await actorSelection.ResolveOne(timeout));
            }
            catch
            {
                // The caught exception is dropped; only the value from error() reaches the caller.
                return Result.Error<IActorRef, TError>(error());
            }
        }
    }
}
