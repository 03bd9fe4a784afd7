/*
 * An event that carries, for one correlation id, a Result holding either the status details or an
 * exception.
 */
using System;
using Ixdalin.Foundation;
using DIP.Akka.Features.Operation.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Operation.Messages.Events;

public record MappedDIPOperationStatus :
    MappedEventResult<Guid, DIPOperationStatusDetails, Exception>
{
    public MappedDIPOperationStatus(Guid correlationId, Result<DIPOperationStatusDetails, Exception> outcome) : base(
        correlationId, outcome)
    {
    }

    /// <summary>
    /// Wraps the details in a successful Result and chains to the constructor above.
    /// </summary>
    public MappedDIPOperationStatus(Guid correlationId, DIPOperationStatusDetails operationMode) : this(
        correlationId, Result.Ok<DIPOperationStatusDetails>(operationMode))
    {
    }

    /// <summary>
    /// Wraps the exception in an error Result, so every overload ends in the same base call.
    /// </summary>
    public MappedDIPOperationStatus(Guid correlationId, Exception ex) : this(correlationId,
        Result.Error<DIPOperationStatusDetails>(ex))
    {
    }

    public static readonly string TOPIC = nameof(MappedDIPOperationStatus);
}
