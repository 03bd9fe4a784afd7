namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

using System;

using Contract;

/// <summary>
/// Mapping for uptime information with additional status.
/// </summary>
public record MappedUpTimeInfo : MappedEvent<TimeSpan, Exception>
{
    /// <summary>
    /// An uptime value becomes an Ok outcome; the Exception overload below produces an Error
    /// outcome.
    /// </summary>
    public MappedUpTimeInfo(Guid correlationId, TimeSpan outcome) : base(correlationId, outcome)
    {
    }

    public MappedUpTimeInfo(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }
}
