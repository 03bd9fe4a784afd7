/*
 * Event record carrying the outcome of persisting operation mode details under a Guid correlation
 * id, built from a ready Result or from details or an exception wrapped into one.
 */
using System;
using Ixdalin.Foundation;
using DIP.Akka.Features.Operation.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Operation.Messages.Events {
    public sealed record DIPOperationModePersisted : MappedEventResult<Guid, DIPOperationModeDetails, Exception> {
        public DIPOperationModePersisted(Guid correlationId, Result<DIPOperationModeDetails, Exception> outcome) : base(correlationId, outcome) { }

        public DIPOperationModePersisted(Guid correlationId, DIPOperationModeDetails details) : this(correlationId, Result.Ok<DIPOperationModeDetails>(details)) { }

        public DIPOperationModePersisted(Guid correlationId, Exception ex) : this(correlationId, Result.Error<DIPOperationModeDetails>(ex)) { }

        /// <summary>
        /// The topic string follows the type name, so renaming the record changes it.
        /// </summary>
        public static readonly string TOPIC = nameof(DIPOperationModePersisted);
    }
}
