using Akka.Actor;
using System;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class AskTimeoutExceptionFactory. This class cannot be inherited.
    /// </summary>
    public static class AskTimeoutExceptionFactory
    {
        /// <summary>
        /// Creates the specified timeout.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns>AskTimeoutException.</returns>
        public static AskTimeoutException Create(TimeSpan timeout)
        {
            // The throwing retry overloads use this. The TimeSpan prints in its default form, so 5
            // seconds reads as 00:00:05.
            return new AskTimeoutException($"timeout after {timeout}");
        }

        /// <summary>
        /// Creates the total timeout exception.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns>AskTimeoutException.</returns>
        public static AskTimeoutException CreateTotalTimeout(TimeSpan timeout)
        {
            // The result-returning retry overloads use this. Only the message wording differs from
            // Create.
            return new AskTimeoutException($"total timeout after {timeout}");
        }
    }
}
