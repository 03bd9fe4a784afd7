/*
 * Holds a non-null state string and returns it unchanged as its payload; a null argument throws
 * ArgumentNullException.
 */
using Ixdalin.Ditto.Akka.ValueObject.Contract;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class HealthState : IPayload<string>
{
    public HealthState(string state)
    {
        ArgumentNullException.ThrowIfNull(state);
        this.State = state;
    }

    public string State { get; }

    public string CreatePayload()
    {
        return this.State;
    }
}
