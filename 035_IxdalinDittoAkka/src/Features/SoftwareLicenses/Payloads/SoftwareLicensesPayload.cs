namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Payloads;

using Ixdalin.Ditto.Akka.Payloads.Contract;

using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.ValueObject;

using Newtonsoft.Json;

/// <summary>
/// Represents the SoftwareLicenses Function Block of a Ditto Thing.
/// </summary>
internal sealed class SoftwareLicensesPayload : DittoFunctionBlock
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareLicensesPayload"/> class.
    /// </summary>
    /// <param name="licenses">The array of licenses as ditto data type.</param>
    public SoftwareLicensesPayload(DittoDataType[] licenses)
    {
        // Fixed definition id with a version; it names the shape of the properties below.
        Definition = new DittoDefinition<string>("com.ixdalin.io:SoftwareLicenses:1.0.0");
        // Gives the JSON shape properties.status.licenses. The given array is stored as it is, not
        // copied.
        Properties = new SoftwareLicenseProperties
        {
            Status = new SoftwareLicenseStatus
            {
                Licenses = licenses
            }
        };
    }
}

/// <summary>
/// Represents the Properties node of a SoftwareLicensesPayload.
/// </summary>
internal sealed class SoftwareLicenseProperties : DittoProperties
{
}

/// <summary>
/// Represents the Status node of SoftwareLicensesProperties.
/// </summary>
internal sealed class SoftwareLicenseStatus : DittoStatus
{
    /// <summary>
    /// Gets or sets the array of licenses as a ditto data type.
    /// </summary>
    [JsonProperty("licenses")]
    public DittoDataType[]? Licenses { get; set; }
}
