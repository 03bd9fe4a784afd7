namespace DMS.Akka.Messages.Events
{
    /// <summary>
    /// Event raised once all Http requests are executed
    /// </summary>
    /// <param name="RequesterId">The requester Id.</param>
    public sealed record DMSCommandSequenceExecuted(Guid RequesterId);
}
