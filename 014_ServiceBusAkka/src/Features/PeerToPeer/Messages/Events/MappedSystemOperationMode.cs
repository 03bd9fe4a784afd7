/*
 * Event reporting the result of mapping the system operation mode. It pairs a correlation Guid
 * with a Result holding either SystemOperationModeDetails or an Exception. The shorthand
 * constructors wrap a success value or an error.
 */
using System;
using Ixdalin.Foundation;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Messages.Contract.Events;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Events;

public record MappedSystemOperationMode :
    MappedEventResult<System.Guid, SystemOperationModeDetails, System.Exception>
{
    public MappedSystemOperationMode(
        Guid correlationId, Result<SystemOperationModeDetails, Exception> outcome) :
        base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Wraps the details in Result.Ok and chains to the primary constructor.
    /// </summary>
    public MappedSystemOperationMode(Guid correlationId, SystemOperationModeDetails details) :
        this(correlationId, Result.Ok(details))
    {
    }
    
    /// <summary>
    /// Wraps the exception in Result.Error for the operation mode payload, then chains to the
    /// primary constructor.
    /// </summary>
    public MappedSystemOperationMode(Guid correlationId, Exception ex) :
        this(correlationId, Result.Error<SystemOperationModeDetails>(ex))
    {
    }

    public static readonly string TOPIC = "MappedSystemOperationMode";
}
