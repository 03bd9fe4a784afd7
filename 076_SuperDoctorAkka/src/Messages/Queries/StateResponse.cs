/*
 * Reply to a state query: the requestor ID plus a Result holding either the state element or the
 * exception.
 */
using Ixdalin.Foundation;
using SuperDoctor.Akka.DTO.Interface;
using System;

namespace SuperDoctor.Akka.Messages.Queries;

public record StateResponse
{
    public Guid RequestorId { get; }
    public Result<IStateElement, Exception> Response { get; }

    public StateResponse(Guid requestorId, Result<IStateElement, Exception> response)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        Response = response.ThrowIfNull(nameof(response));
    }
    /// <summary>
    /// These overloads wrap a state in Result.Ok or an exception in Result.Error before delegating.
    /// </summary>
    public StateResponse(Guid requestorId, IStateElement status) : this(requestorId, Result.Ok<IStateElement, Exception>(status)) { }
    public StateResponse(Guid requestorId, Exception error) : this(requestorId, Result.Error<IStateElement, Exception>(error)) { }
}
