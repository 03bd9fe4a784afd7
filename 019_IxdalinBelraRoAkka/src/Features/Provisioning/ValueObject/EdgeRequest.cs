/*
 * Request value whose payload is an empty JSON object, encoded to bytes.
 */
using Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject.Contract;
using Newtonsoft.Json.Linq;
using System.Text;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;

internal sealed record EdgeRequest : IPayload<byte[]>
{
    public byte[] CreatePayload()
    {
        JObject payload = [];
        // JObject.ToString renders the empty object as {}.
        var content = payload.ToString();
        return Encoding.Default.GetBytes(content);
    }
}
