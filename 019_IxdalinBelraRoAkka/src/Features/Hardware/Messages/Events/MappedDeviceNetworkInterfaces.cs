/*
 * An event record that carries the outcome of mapping network interfaces for a correlation id, as
 * either a string-keyed dictionary of interface details or an exception. Its constructors funnel
 * success and failure into a single Result handed to MappedEventResult.
 */
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Messages.Events.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Events;

public record MappedDeviceNetworkInterfaces
    : MappedEventResult<
        Guid,
        IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>,
        Exception
    >
{
    /// <summary>
    /// TOPIC is static, so it plays no part in record equality or in the record's printed members.
    /// </summary>
    public static readonly string TOPIC = "MappedDeviceNetworkInterfaces";

    public MappedDeviceNetworkInterfaces(
        Guid correlationId,
        Result<IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>, Exception> outcome
    ) : base(correlationId, outcome) { }

    /// <summary>
    /// Wraps the details with Result.Ok and delegates to the Result-taking constructor.
    /// </summary>
    public MappedDeviceNetworkInterfaces(
        Guid correlationId,
        IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails> details
    ) : this(correlationId, Result.Ok(details)) { }

    /// <summary>
    /// Wraps the exception in an error Result, with the dictionary type spelled out, before
    /// delegating.
    /// </summary>
    public MappedDeviceNetworkInterfaces(Guid correlationId, Exception ex) : this(
        correlationId,
        Result.Error<IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>>(ex)
    ) { }
}
