/*
 * Builds a read-only map of drive details, keyed by a caller-chosen string, from any sequence of
 * key/value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for hardware drives details implementing the IHardwareDrivesDetails interface.
/// </summary>
public record HardwareDrivesDetails: IHardwareDrivesDetails
{
    public HardwareDrivesDetails(IEnumerable<KeyValuePair<string, IHardwareDriveDetails>> hardwareDrives)
    {
        hardwareDrives.ThrowIfNull(nameof(hardwareDrives));
        // ToDictionary copies the pairs into a new dictionary and throws ArgumentException on a
        // repeated key, so two drives sharing a key fail construction.
        var hardwareDrivesDict = hardwareDrives.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        HardwareDrives = new ReadOnlyDictionary<string, IHardwareDriveDetails>(hardwareDrivesDict);
    }

    public IReadOnlyDictionary<string, IHardwareDriveDetails> HardwareDrives { get; }
}
