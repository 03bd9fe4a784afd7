using Ixdalin.Ditto.Akka.Features.TypePlate.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Commands;

/// <summary>
/// Command to serialize a 'TypePlateFeature' with current hardware details.
/// </summary>
/// <remarks>
/// Available fields are:<br />
/// <list type="bullet">
///     <item>
///         <term>CorrelationId</term>
///         <description>the correlation id</description>
///     </item>
///     <item>
///         <term>ThingId</term>
///         <description>Required,the thing id</description>
///     </item>
///     <item>
///         <term>Command</term>
///         <description>Required,the DittoCommand specifying the targeted device(s)</description>
///     </item>
///     <item>
///         <term>hardwareInfo</term>
///         <description>Required,the hardware information</description>
///     </item>
/// </list>
/// </remarks>
public record MapTypePlateFeature : MapToDitto
{
    /// <summary>
    /// Gets the hardware info.
    /// </summary>
    /// <value>
    /// The hardware info.
    /// </value>
    public HardwareDetails HardwareInfo
    {
        // Get-only, so it can only be set by the constructor, which rejects null.
        get;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MapTypePlateFeature"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation identifier.</param>
    /// <param name="thingId">The thing identifier.</param>
    /// <param name="command">The command.</param>
    /// <param name="hardwareInfo">The hardware info.</param>
    public MapTypePlateFeature(
        Guid correlationId,
        string thingId,
        DittoCommand command,
        HardwareDetails hardwareInfo) :
        base(correlationId, thingId, command)
    {
        // Fails at construction, so the mapper, which builds a Hardware value object from this
        // field, never gets a command without hardware details.
        ArgumentNullException.ThrowIfNull(
            hardwareInfo, nameof(hardwareInfo));
        // The details are stored as given. The mapper turns them into the TypePlate payload for
        // the thing.
        HardwareInfo = hardwareInfo;
    }
}
