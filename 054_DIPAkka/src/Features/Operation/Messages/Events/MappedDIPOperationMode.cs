/*
 * Event record holding the result of mapping operation mode details, shaped like the persisted
 * event: a Guid correlation id plus a Result of either details or an exception.
 */
using System;
using Ixdalin.Foundation;
using DIP.Akka.Features.Operation.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Operation.Messages.Events {
    public sealed record MappedDIPOperationMode : MappedEventResult<Guid, DIPOperationModeDetails, Exception> {
        public MappedDIPOperationMode(Guid correlationId, Result<DIPOperationModeDetails, Exception> outcome) : base(correlationId, outcome) { }

        public MappedDIPOperationMode(Guid correlationId, DIPOperationModeDetails details) : this(correlationId, Result.Ok<DIPOperationModeDetails>(details)) { }

        public MappedDIPOperationMode(Guid correlationId, Exception ex) : this(correlationId, Result.Error<DIPOperationModeDetails>(ex)) { }

        /// <summary>
        /// The topic is derived from the type name through nameof.
        /// </summary>
        public static readonly string TOPIC = nameof(MappedDIPOperationMode);
    }
}
