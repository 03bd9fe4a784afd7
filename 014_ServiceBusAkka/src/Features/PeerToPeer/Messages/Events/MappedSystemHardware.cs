/*
 * Event reporting the result of mapping system hardware. It pairs a correlation Guid with a Result
 * that holds either SystemHardwareDetails or an Exception. The two shorthand constructors build
 * that Result for you.
 */
using System;
using Ixdalin.Foundation;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Messages.Contract.Events;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Events;

public record MappedSystemHardware :
    MappedEventResult<System.Guid, SystemHardwareDetails, System.Exception>
{
    public MappedSystemHardware(
        Guid correlationId, Result<SystemHardwareDetails, Exception> outcome) :
        base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Success shorthand that wraps the details in Result.Ok and forwards them to the primary
    /// constructor.
    /// </summary>
    public MappedSystemHardware(Guid correlationId, SystemHardwareDetails details) :
        this(correlationId, Result.Ok(details))
    {
    }
    
    /// <summary>
    /// Failure shorthand that wraps the exception in an error Result of the same payload type.
    /// </summary>
    public MappedSystemHardware(Guid correlationId, Exception ex) :
        this(correlationId, Result.Error<SystemHardwareDetails>(ex))
    {
    }

    public static readonly string TOPIC = "MappedSystemHardware";
}
