using System.Collections.Immutable;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.ValueObject;

/// <summary>
/// An internal value object that is used to send payload from different contexts.
/// </summary>
internal sealed class HardDrives : IPayload<JObject>, IPayloadObject<IDictionary<string, HardDrive>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HardDrives"/> class.
    /// </summary>
    /// <param name="drives">A collection of hardware drives to write as payload.</param>
    public HardDrives(IReadOnlyDictionary<string, HardwareDriveDetails> drives)
    {
        ArgumentNullException.ThrowIfNull(drives);
        // Copies each entry into the internal type. The source is a dictionary, so its keys are
        // unique and this cannot throw on duplicates.
        Drives = drives.ToDictionary(kvp => kvp.Key, kvp => new HardwareDrive { Name = kvp.Value.Name, SizeInGB = kvp.Value.SizeInGB, VolumeLabel = kvp.Value.VolumeLabel });
    }

    /// <summary>
    /// Gets a collection of hardware drives to write as payload.
    /// </summary>
    public IDictionary<string, HardwareDrive> Drives { get; }

    /// <summary>
    /// Creates a payload of the hardware-drives feature block to be used for mapping generic hardware drive information to the
    /// hardware-drives feature block.
    /// </summary>
    /// <returns>The generated payload as <see cref="JObject"/>.</returns>
    public JObject CreatePayload() => new HardDrivesPayload(CreatePayloadObject()).ToJObject(NullValueHandling.Ignore);

    /// <summary>
    /// With zero drives the result is an empty immutable dictionary, not an exception. Calling Add
    /// on it throws NotSupportedException.
    /// </summary>
    public IDictionary<string, Payloads.HardDrive> CreatePayloadObject()
    {
        if (HardwareDrivesAreValid()) return BuildPayloadObject();

        IDictionary<string, Payloads.HardDrive> payloadObject = ImmutableDictionary<string, Payloads.HardDrive>.Empty;
        return payloadObject;
    }

    /// <summary>
    /// Returns false both for zero drives and for any exception while building. The out value is
    /// then the empty immutable dictionary.
    /// </summary>
    public bool TryCreatePayloadObject(out IDictionary<string, Payloads.HardDrive> payloadObject)
    {
        // Assigned before the try so that every return path leaves the out parameter set.
        payloadObject = ImmutableDictionary<string, Payloads.HardDrive>.Empty;

        try
        {
            if (!HardwareDrivesAreValid()) return false;
            payloadObject = BuildPayloadObject();
            return true;
        }
        catch
        {
            return false;
        }
    }

    private bool HardwareDrivesAreValid()
    {
        // Only checks that at least one drive exists. Names, labels and sizes are not checked.
        return Drives.Any();
    }

    private IDictionary<string, Payloads.HardDrive> BuildPayloadObject()
    {
        // Builds a new dictionary on every call.
        return Drives.ToDictionary(kvp => kvp.Key, kvp => new Payloads.HardDrive { Name = kvp.Value.Name, SizeInGB = kvp.Value.SizeInGB, VolumeLabel = kvp.Value.VolumeLabel });
    }
}
