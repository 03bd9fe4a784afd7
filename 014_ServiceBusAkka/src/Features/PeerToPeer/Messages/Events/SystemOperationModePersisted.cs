/*
 * Event signalling that operation mode details were persisted, or that persisting failed. It
 * carries the same payload shape as MappedSystemOperationMode, so consumers tell the two apart
 * only by record type or TOPIC.
 */
using System;
using Ixdalin.Foundation;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Messages.Contract.Events;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Events;

public record SystemOperationModePersisted :
    MappedEventResult<System.Guid, SystemOperationModeDetails, System.Exception>
{
    public SystemOperationModePersisted(
        Guid correlationId, Result<SystemOperationModeDetails, Exception> outcome) :
        base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Success shorthand that wraps the persisted details in Result.Ok.
    /// </summary>
    public SystemOperationModePersisted(Guid correlationId, SystemOperationModeDetails details) :
        this(correlationId, Result.Ok(details))
    {
    }
    
    /// <summary>
    /// Failure shorthand that carries the exception as an error Result for the same details type.
    /// </summary>
    public SystemOperationModePersisted(Guid correlationId, Exception ex) :
        this(correlationId, Result.Error<SystemOperationModeDetails>(ex))
    {
    }

    public static readonly string TOPIC = "SystemOperationModePersisted";
}
