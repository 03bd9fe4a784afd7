/*
 * Event reporting the result of mapping network interfaces. On success the payload is a read-only
 * dictionary of SystemNetworkInterfaceDetails keyed by string. On failure it is an Exception,
 * carried in the same Result alongside the correlation Guid.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Messages.Contract.Events;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Events;

public record MappedSystemNetworkInterfaces :
    MappedEventResult<System.Guid, IReadOnlyDictionary<string, SystemNetworkInterfaceDetails>, System.Exception>
{
    public MappedSystemNetworkInterfaces(
        Guid correlationId, Result<IReadOnlyDictionary<string, SystemNetworkInterfaceDetails>, Exception> outcome) :
        base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Success shorthand that wraps the whole dictionary in Result.Ok. An empty dictionary still
    /// counts as success.
    /// </summary>
    public MappedSystemNetworkInterfaces(Guid correlationId, IReadOnlyDictionary<string, SystemNetworkInterfaceDetails> details) :
        this(correlationId, Result.Ok(details))
    {
    }
    
    /// <summary>
    /// Failure shorthand that builds an error Result typed to the dictionary payload, so consumers
    /// always receive the same Result shape.
    /// </summary>
    public MappedSystemNetworkInterfaces(Guid correlationId, Exception ex) :
        this(correlationId, Result.Error<IReadOnlyDictionary<string, SystemNetworkInterfaceDetails>>(ex))
    {
    }

    public static readonly string TOPIC = "MappedSystemNetworkInterfaces";
}
