using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka.Exceptions
{
    /// <summary>
    /// Gets the platform context main exception.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class PlatformContextException(Guid correlationId, Guid executionId, IUntypedActorContext context,
            Exception ex, string message)
        : Exception(message, ex)
    {
        /// <summary>
        /// Gets the correlation identifier.
        /// </summary>
        /// <value>
        /// The correlation identifier.
        /// </value>
        public Guid CorrelationId { get; } = correlationId;

        /// <summary>
        /// Gets the execution identifier.
        /// </summary>
        /// <value>
        /// The execution identifier.
        /// </value>
        public Guid ExecutionId { get; } = executionId;

        /// <summary>
        /// Gets the given actor context.
        /// </summary>
        public IUntypedActorContext Context { get; } = context;

        /// <summary>
        /// Gets if the exception error should be shown.
        /// </summary>
        public bool ShowError { get; } = !string.IsNullOrEmpty(message);
    }
}
