using Akka.Actor;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class FutureExtensions. This class cannot be inherited.
    /// </summary>
    public static class FutureExtensions
    {
        #region Attempt strategy with cancellation token with exception return

        /// <summary>
        /// Asks the with retry.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="message">The message.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.Object&gt;.</returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        public static async Task<object> AskWithRetry(this ICanTell self, object message, int attempts, CancellationToken cancellationToken)
        {
            // Delegates with T as object, so any reply, even null, counts as success.
            return await self.AskWithRetry<object>(message, attempts, cancellationToken);
        }

        /// <summary>
        /// Asks the with retry loop with an optional attempt timeout.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="message">The message to send.</param>
        /// <param name="attempts">Maximum number of attempts.</param>
        /// <param name="attemptTimeout">Optional timeout per attempt.</param>
        /// <returns>Task&lt;System.Object&gt;.</returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        public static async Task<object> AskWithRetry(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout = null)
        {
            // Delegates with T as object; the generic overload holds the retry rules.
            return await self.AskWithRetry<object>(message, attempts, attemptTimeout);
        }

        /// <summary>
        /// Asks the with retry loop until success, max attempts, or total timeout is reached
        /// </summary>
        /// <param name="self">The ICanTell receiver</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <param name="totalTimeout">Total timeout for the whole operation</param>
        /// <returns>
        /// Task&lt;System.Object&gt;.
        /// </returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        /// <exception cref="AskTimeoutException"></exception>
        public static async Task<object> AskWithRetry(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, TimeSpan totalTimeout)
        {
            // Delegates with T as object; the generic loop enforces the total timeout.
            return await self.AskWithRetry<object>(message, attempts, attemptTimeout, totalTimeout);
        }

        /// <summary>
        /// Asks the with retry loop with cancellation token and natural reply type.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;T&gt;.</returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        public static async Task<T> AskWithRetry<T>(this ICanTell self, object message, int attempts, CancellationToken cancellationToken)
        {
            // With attempts zero or less the loop never runs, no Ask is sent, and
            // AskMaxAttemptException is thrown.
            var attempt = 0;
            while (attempt < attempts)
            {
                try
                {
                    // Every exception is swallowed and retried. A null reply is returned as
                    // success.
                    return await self.Ask<T>(message, cancellationToken);
                }
                catch
                {
                    // retry
                }

                // check if cancellation was requested
                if (cancellationToken.IsCancellationRequested)
                {
                    // Ask fails on cancellation and the catch swallows that. This check turns it
                    // into OperationCanceledException instead of another attempt.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                attempt++;
            }
            // The exceptions from the attempts are not kept; only the attempt count is reported.
            throw new AskMaxAttemptException(attempts);
        }

        /// <summary>
        /// Asks the with retry loop
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <returns>
        /// Task&lt;T&gt;.
        /// </returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        public static async Task<T> AskWithRetry<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout = null)
        {
            var attempt = 0;
            while (attempt < attempts)
            {
                try
                {
                    // Nothing stops this loop early. Up to attempts asks are made, each bounded
                    // only by attemptTimeout.
                    return await self.Ask<T>(message, attemptTimeout);
                }
                catch { }
                attempt++;
            }
            throw new AskMaxAttemptException(attempts);
        }

        /// <summary>
        /// Asks the with retry loop with cancellation token and optional attempt timeout
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <param name="cancellationToken">Cancellation token to abort all attempts</param>
        /// <returns>
        /// Task&lt;T&gt;.
        /// </returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        public static async Task<T> AskWithRetry<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, CancellationToken cancellationToken)
        {
            var attempt = 0;
            while (attempt < attempts)
            {
                try
                {
                    return await self.Ask<T>(message, attemptTimeout, cancellationToken);
                }
                catch { }

                // check if cancellation was requested
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                attempt++;
            }
            throw new AskMaxAttemptException(attempts);
        }

        /// <summary>
        /// Asks the with retry loop until success, max attempts, or total timeout is reached
        /// </summary>
        /// <typeparam name="T">The reply type</typeparam>
        /// <param name="self">The ICanTell receiver</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <param name="totalTimeout">Total timeout for the whole operation</param>
        /// <returns>
        /// Task&lt;T&gt;.
        /// </returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        /// <exception cref="AskTimeoutException"></exception>
        public static async Task<T> AskWithRetry<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, TimeSpan totalTimeout)
        {
            // Elapsed time comes from DateTime.UtcNow, so a change of the system clock shifts the
            // total budget.
            var startedAt = DateTime.UtcNow;
            var attempt = 0;
            while (attempt < attempts)
            {
                var remaining = totalTimeout - (DateTime.UtcNow - startedAt);
                // Checked before each attempt, so no Ask is sent once the budget is spent.
                if (remaining <= TimeSpan.Zero)
                {
                    throw AskTimeoutExceptionFactory.Create(totalTimeout);
                }
                // Example: attemptTimeout 2 s with 5 s left gives 2 s. With 1.5 s left the attempt
                // gets 1.5 s, so no attempt outlasts the total.
                var timeout = AttemptTimeout(attemptTimeout, remaining);
                try
                {
                    return await self.Ask<T>(message, timeout);
                }
                catch { }

                // If the budget ran out during this attempt, the timeout is reported even when it
                // was the last attempt, ahead of AskMaxAttemptException.
                if ((DateTime.UtcNow - startedAt) >= totalTimeout)
                {
                    throw AskTimeoutExceptionFactory.Create(totalTimeout);
                }

                attempt++;
            }
            // Reached only when every attempt failed within the total budget.
            throw new AskMaxAttemptException(attempts);
        }

        /// <summary>
        /// Asks the with retry loop with cancellation token, optional attempt timeout and total timeout
        /// </summary>
        /// <typeparam name="T">The reply type</typeparam>
        /// <param name="self">The ICanTell receiver</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <param name="totalTimeout">Total timeout for the whole operation</param>
        /// <param name="cancellationToken">Cancellation token to abort all attempts</param>
        /// <returns>
        /// Task&lt;T&gt;.
        /// </returns>
        /// <exception cref="AskMaxAttemptException"></exception>
        /// <exception cref="AskTimeoutException"></exception>
        public static async Task<T> AskWithRetry<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, TimeSpan totalTimeout, CancellationToken cancellationToken)
        {
            var startedAt = DateTime.UtcNow;
            var attempt = 0;
            while (attempt < attempts)
            {
                var remaining = totalTimeout - (DateTime.UtcNow - startedAt);
                if (remaining <= TimeSpan.Zero)
                {
                    throw AskTimeoutExceptionFactory.Create(totalTimeout);
                }
                var timeout = AttemptTimeout(attemptTimeout, remaining);
                try
                {
                    return await self.Ask<T>(message, timeout, cancellationToken);
                }
                catch { }

                // check if cancellation was requested
                if (cancellationToken.IsCancellationRequested)
                {
                    // Cancellation is checked before the total timeout. A cancelled call therefore
                    // throws OperationCanceledException even when the budget has also run out.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                if ((DateTime.UtcNow - startedAt) >= totalTimeout)
                {
                    throw AskTimeoutExceptionFactory.Create(totalTimeout);
                }

                attempt++;
            }
            throw new AskMaxAttemptException(attempts);
        }
        #endregion Attempt strategy with cancellation token with exception return

        #region Attempt strategy with cancellation token with explicit error return on exhausted attempts

        /// <summary>
        /// Asks the with retry loop with cancellation token as result.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;Result&lt;T, System.Exception&gt;&gt;.</returns>
        public static async Task<Result<T, Exception>> AskWithRetryAsResult<T>(this ICanTell self, object message, int attempts, CancellationToken cancellationToken)
        {
            // This holds the last failure seen. It stays null only when no attempt ran.
            Exception exception = null;
            var attempt = 0;
            while (attempt < attempts)
            {
                try
                {
                    var reply = await self.Ask<T>(message, cancellationToken);
                    // A null reply counts as a failure and is retried, unlike in the throwing
                    // overloads, which return it.
                    if (reply is not null)
                    {
                        return Result.Ok(reply);
                    }
                    exception = new ReturnValueNullException();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // check if cancellation was requested
                if (cancellationToken.IsCancellationRequested)
                {
                    // The caught exception is replaced by a new OperationCanceledException, so the
                    // result does not carry the cause.
                    exception = new OperationCanceledException();
                    break;
                }

                attempt++;
            }

            // A failure is missing only when attempts is zero or less; that case reports
            // AskMaxAttemptException.
            exception ??= new AskMaxAttemptException();
            return Result.Error<T>(exception);
        }

        /// <summary>
        /// Asks the with retry async with explicit error return after max attempts
        /// </summary>
        /// <typeparam name="T">The reply type</typeparam>
        /// <param name="self">The ICanTell receiver</param>
        /// <param name="message">The message to send</param>
        /// <param name="attempts">Maximum number of attempts</param>
        /// <param name="attemptTimeout">Optional timeout per attempt</param>
        /// <returns>Result&lt;T, System.Exception&gt; - Ok(value) if successful, Error(exception) if failed on all attempts</returns>
        public static async Task<Result<T, Exception>> AskWithRetryAsResult<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout = null)
        {
            Exception lastException = null;
            var attempt = 0;
            while (attempt < attempts)
            {
                try
                {
                    var reply = await self.Ask<T>(message, attemptTimeout);
                    if (reply is not null)
                    {
                        return Result.Ok(reply);
                    }
                    lastException = new ReturnValueNullException();
                }
                catch (Exception ex)
                {
                    // Only the last failure is returned; earlier ones are dropped.
                    lastException = ex;
                }

                attempt++;
            }

            lastException ??= new AskMaxAttemptException();
            return Result.Error<T>(lastException);
        }

        /// <summary>
        /// Asks the with retry async continuous in case of timeout as result.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="attemptTimeout">The attempt timeout.</param>
        /// <param name="totalTimeout">The total timeout.</param>
        /// <returns>Task&lt;Result&lt;T, System.Exception&gt;&gt;.</returns>
        public static async Task<Result<T, Exception>> AskWithRetryAsResult<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, TimeSpan totalTimeout)
        {
            var startedAt = DateTime.UtcNow;
            Exception exception = null;
            var attempt = 0;
            while (attempt < attempts)
            {
                var remaining = totalTimeout - (DateTime.UtcNow - startedAt);
                if (remaining <= TimeSpan.Zero)
                {
                    // Unlike the throwing overloads, a spent budget breaks out of the loop. It is
                    // returned as an error built by CreateTotalTimeout.
                    exception = AskTimeoutExceptionFactory.CreateTotalTimeout(totalTimeout);
                    break;
                }
                var timeout = AttemptTimeout(attemptTimeout, remaining);
                try
                {
                    var reply = await self.Ask<T>(message, timeout);
                    if (reply is not null)
                    {
                        return Result.Ok(reply);
                    }
                    exception = new ReturnValueNullException();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                if ((DateTime.UtcNow - startedAt) >= totalTimeout)
                {
                    // This replaces the attempt's own exception. The result then shows the total
                    // timeout, not why the last Ask failed.
                    exception = AskTimeoutExceptionFactory.CreateTotalTimeout(totalTimeout);
                    break;
                }

                attempt++;
            }

            exception ??= new AskMaxAttemptException();
            return Result.Error<T>(exception);
        }

        /// <summary>
        /// Asks the with retry async cancellation, attempt timeout and continuous in case of timeout as result.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="message">The message.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="attemptTimeout">The attempt timeout.</param>
        /// <param name="totalTimeout">The total timeout.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;Result&lt;T, System.Exception&gt;&gt;.</returns>
        public static async Task<Result<T, Exception>> AskWithRetryAsResult<T>(this ICanTell self, object message, int attempts, TimeSpan? attemptTimeout, TimeSpan totalTimeout, CancellationToken cancellationToken)
        {
            var startedAt = DateTime.UtcNow;
            Exception exception = null;
            var attempt = 0;
            while (attempt < attempts)
            {
                var remaining = totalTimeout - (DateTime.UtcNow - startedAt);
                if (remaining <= TimeSpan.Zero)
                {
                    exception = AskTimeoutExceptionFactory.CreateTotalTimeout(totalTimeout);
                    break;
                }
                var timeout = AttemptTimeout(attemptTimeout, remaining);
                try
                {
                    var reply = await self.Ask<T>(message, timeout, cancellationToken);
                    if (reply is not null)
                    {
                        return Result.Ok(reply);
                    }
                    exception = new ReturnValueNullException();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // check if cancellation was requested
                if (cancellationToken.IsCancellationRequested)
                {
                    // When both apply, cancellation wins over the total timeout check below.
                    exception = new OperationCanceledException();
                    break;
                }

                if ((DateTime.UtcNow - startedAt) >= totalTimeout)
                {
                    exception = AskTimeoutExceptionFactory.CreateTotalTimeout(totalTimeout);
                    break;
                }

                attempt++;
            }

            exception ??= new AskMaxAttemptException();
            return Result.Error<T>(exception);
        }
        #endregion Attempt strategy with cancellation token with explicit error return on exhausted attempts

        /// <summary>
        /// An attempt waits its own timeout when one is set and shorter than the time left, else the time left.
        /// </summary>
        private static TimeSpan AttemptTimeout(TimeSpan? attemptTimeout, TimeSpan remaining) =>
            attemptTimeout.HasValue && attemptTimeout.Value > TimeSpan.Zero && attemptTimeout.Value < remaining ? attemptTimeout.Value : remaining;
    }
}
