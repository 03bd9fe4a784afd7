/*
 * An event record that reports the outcome of mapping drives for a correlation id, as either a
 * string-keyed dictionary of drive details or an exception. The two shorter constructors wrap
 * success or failure into a Result and chain to the first one, which hands the Result to
 * MappedEventResult.
 */
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Messages.Events.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Events;

public record MappedDeviceHardwareDrives
    : MappedEventResult<Guid, IReadOnlyDictionary<string, DeviceHardwareDriveDetails>, Exception>
{
    public static readonly string TOPIC = "MappedDeviceHardwareDrives";

    public MappedDeviceHardwareDrives(
        Guid correlationId,
        Result<IReadOnlyDictionary<string, DeviceHardwareDriveDetails>, Exception> outcome
    ) : base(correlationId, outcome) { }

    /// <summary>
    /// This is the success path: Result.Ok wraps the drives, so callers don't have to build the
    /// Result themselves.
    /// </summary>
    public MappedDeviceHardwareDrives(
        Guid correlationId,
        IReadOnlyDictionary<string, DeviceHardwareDriveDetails> drives
    ) : this(correlationId, Result.Ok(drives)) { }

    /// <summary>
    /// This is the failure path: the dictionary type is given explicitly to Result.Error so that it
    /// yields the Result type the first constructor takes.
    /// </summary>
    public MappedDeviceHardwareDrives(Guid correlationId, Exception ex) : this(
        correlationId,
        Result.Error<IReadOnlyDictionary<string, DeviceHardwareDriveDetails>>(ex)
    ) { }
}
