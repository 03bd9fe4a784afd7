/*
 * Immutable record mapping string keys to drive details, copied into a new dictionary when it is
 * built.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record HardwareDrivesDetails : IHardwareDrivesDetails
{
    private readonly IReadOnlyDictionary<string, IHardwareDriveDetails> _hardwareDrives;

    /// <summary>
    /// ToDictionary compares keys case-sensitively and throws on a duplicate or null key, so two
    /// "C:" entries fail. Later changes to the source sequence are not seen.
    /// </summary>
    public HardwareDrivesDetails(IEnumerable<KeyValuePair<string, IHardwareDriveDetails>> hardwareDrives) => _hardwareDrives = new ReadOnlyDictionary<string, IHardwareDriveDetails>(hardwareDrives.ThrowIfNull(nameof(hardwareDrives)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

    public IReadOnlyDictionary<string, IHardwareDriveDetails> HardwareDrives => _hardwareDrives;
}
