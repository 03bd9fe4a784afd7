/*
 * Event answering a request identified by a Guid with a Result holding either an
 * OperationModeDescription or a MapOperationModeDescriptionFailed error. The first constructor
 * takes a ready Result, and the other two wrap a plain success or failure value with Result.Ok or
 * Result.Error and forward to it. MapOperationModeDescriptionFailed is the error payload and
 * carries only a message.
 */
using System;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record OperationModeDescriptionMapped
    {
        public OperationModeDescriptionMapped(Guid requesterId, Result<OperationModeDescription, MapOperationModeDescriptionFailed> info)
        {
            RequesterId = requesterId;
            Info = info;
        }
        public OperationModeDescriptionMapped(Guid requesterId, OperationModeDescription result)
            : this(requesterId, Result.Ok<OperationModeDescription,MapOperationModeDescriptionFailed>(result)) { }
        public OperationModeDescriptionMapped(Guid requesterId, MapOperationModeDescriptionFailed error)
            : this(requesterId, Result.Error<OperationModeDescription,MapOperationModeDescriptionFailed>(error)) { }

        public Guid RequesterId { get; }
        public Result<OperationModeDescription, MapOperationModeDescriptionFailed> Info { get; }
    }

    public record MapOperationModeDescriptionFailed
    {
        public MapOperationModeDescriptionFailed(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
