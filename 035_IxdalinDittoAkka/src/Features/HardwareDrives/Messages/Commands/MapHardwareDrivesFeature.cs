/*
 * Command carrying the drives to map, keyed by string, plus the correlation id, thing id and Ditto
 * command passed to MapToDitto.
 */
using Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Commands;

public record MapHardwareDrivesFeature : MapToDitto, IEquatable<MapHardwareDrivesFeature>
{
    private readonly IReadOnlyDictionary<string, HardwareDriveDetails> _hardwareDrives;

    public MapHardwareDrivesFeature(Guid correlationId, string thingId, DittoCommand command, IEnumerable<KeyValuePair<string, HardwareDriveDetails>> hardwareDrives) : base(correlationId, thingId, command)
    {
        _hardwareDrives = ConvertToReadOnlyDictionary(hardwareDrives);
    }

    public IReadOnlyDictionary<string, HardwareDriveDetails> HardwareDrives => _hardwareDrives;

    private static IReadOnlyDictionary<string, HardwareDriveDetails> ConvertToReadOnlyDictionary(IEnumerable<KeyValuePair<string, HardwareDriveDetails>> hardwareDrives)
    {
        ArgumentNullException.ThrowIfNull(hardwareDrives);

        // Copies the input so later changes by the caller do not show up; null input throws, and
        // duplicate keys make ToDictionary throw ArgumentException.
        return hardwareDrives.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
    }
}
