/*
 * Holds a non-null ping string and returns it unchanged as its payload; a null argument throws
 * ArgumentNullException.
 */
using Ixdalin.Ditto.Akka.ValueObject.Contract;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class HealthPing : IPayload<string>
{
    public HealthPing(string ping)
    {
        ArgumentNullException.ThrowIfNull(ping);
        this.Ping = ping;
    }

    public string Ping { get; }

    public string CreatePayload()
    {
        return this.Ping;
    }
}
