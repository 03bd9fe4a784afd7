/*
 * Immutable provisioning result parsed from JSON response bytes through ResponsePayload, copying
 * the device, policy and tenant identifiers.
 */
using Ixdalin.BelraRo.Akka.Features.Provisioning.Payloads;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;

internal sealed record EdgeProvision
{
    public EdgeProvision(byte[] content)
    {
        ArgumentNullException.ThrowIfNull(content);

        // The bytes are decoded with Encoding.Default, and any key absent from the JSON leaves its
        // property null.
        var response = JsonConvert.DeserializeObject<ResponsePayload>(Encoding.Default.GetString(content));
        DeviceId = response.DeviceId;
        PolicyId = response.PolicyId;
        TenantId = response.TenantId;
    }

    public string DeviceId { get; }

    public string PolicyId { get; }

    public string TenantId { get; }
}
