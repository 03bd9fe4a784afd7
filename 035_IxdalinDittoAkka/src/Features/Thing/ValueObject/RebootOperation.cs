using System.Text;
using Ixdalin.Ditto.Akka.Features.Thing.DTOs;
using Ixdalin.Ditto.Akka.Features.Thing.Payloads;
using Ixdalin.Ditto.Akka.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;

namespace Ixdalin.Ditto.Akka.Features.Thing.ValueObject;

/// <summary>
///     Represents the content of the reboot operation.
/// </summary>
public class RebootOperation : IDTO<RebootCommand>
{
    public RebootOperation(byte[] content)
    {
        ArgumentNullException.ThrowIfNull(content, nameof(content));
        Content = content;
    }

    /// <summary>
    ///     Gets or sets the content.
    /// </summary>
    /// <value>
    ///     The content.
    /// </value>
    public byte[] Content
    {
        get;
        set;
    }

    /// <summary>
    ///     Creates the data transfer objects from the value.
    /// </summary>
    /// <returns></returns>
    public RebootCommand CreateDTO()
    {
        // Encoding.Default is UTF-8 on .NET 8. The text is then parsed as a Ditto payload whose
        // value holds the reboot time.
        var thingData = Encoding.Default.GetString(Content);

        var pwPayload = Newtonsoft.Json.JsonConvert
                                     .DeserializeObject<DittoPayload<RebootOperationPayload>>(thingData);

        // The path comes from the payload envelope and the delay from value.time. JSON without a
        // value object throws here.
        return new RebootCommand(pwPayload.Path, pwPayload.Value.Time);
    }
}
