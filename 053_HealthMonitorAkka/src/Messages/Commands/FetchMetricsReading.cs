/*
 * The parameterless constructor gives each instance a new random RequestorId.
 */
namespace HealthMonitor.Akka.Messages.Commands;

public record FetchMetricsReading(Guid RequestorId)
{
    public FetchMetricsReading() : this(Guid.NewGuid())
    {
    }
}
