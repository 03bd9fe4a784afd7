/*
 * The parameterless constructor gives each instance a new random RequestorId.
 */
namespace HealthMonitor.Akka.Messages.Commands;

public record MapProvidersAvailable(Guid RequestorId)
{
    public MapProvidersAvailable() : this(Guid.NewGuid())
    {
    }
}
