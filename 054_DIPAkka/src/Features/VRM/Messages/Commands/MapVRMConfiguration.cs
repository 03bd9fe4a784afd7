/*
 * Command requesting the VRM configuration, identified by a Guid correlation id.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.VRM.Messages.Commands {
    public sealed record MapVRMConfiguration(Guid CorrelationId) : MessageIdentifiable<Guid>(CorrelationId) {
        public static readonly string TOPIC = nameof(MapVRMConfiguration);
    }
}
