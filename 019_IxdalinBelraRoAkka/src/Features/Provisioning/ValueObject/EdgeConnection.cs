/*
 * Immutable connection state parsed from JSON bytes through ConnectionPayload.
 */
using Ixdalin.BelraRo.Akka.Features.Provisioning.Payloads;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;

internal sealed record EdgeConnection
{
    public EdgeConnection(byte[] contentJson)
    {
        ArgumentNullException.ThrowIfNull(contentJson);

        // The bytes are decoded with Encoding.Default, which is UTF-8 on modern .NET.
        var payload = JsonConvert.DeserializeObject<ConnectionPayload>(Encoding.Default.GetString(contentJson));

        // A missing or null "connected" value throws ArgumentNullException; a missing timestamp
        // leaves 0 and a missing cause leaves null.
        ArgumentNullException.ThrowIfNull(payload.Connected);
        Connected = payload.Connected.Value;
        Timestamp = payload.Timestamp;
        Cause = payload.Cause;
    }

    public bool Connected { get; }

    public long Timestamp { get; }

    public string? Cause { get; }
}
