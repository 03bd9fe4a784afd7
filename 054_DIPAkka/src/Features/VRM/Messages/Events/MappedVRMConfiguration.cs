/*
 * Event carrying a VRM configuration lookup result: on success a string-to-string map, on failure
 * an exception, under the request's Guid correlation id.
 */
using Ixdalin.Foundation;
using System;
using System.Collections.Generic;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.VRM.Messages.Events {
    public sealed record MappedVRMConfiguration : MappedEventResult<Guid, IReadOnlyDictionary<string, string>, Exception> {
        public MappedVRMConfiguration(Guid correlationId, Result<IReadOnlyDictionary<string, string>, Exception> outcome) : base(correlationId, outcome) {
        }

        public MappedVRMConfiguration(Guid correlationId, IReadOnlyDictionary<string, string> result) : base(correlationId, result) {
        }

        public MappedVRMConfiguration(Guid correlationId, Exception error) : base(correlationId, error) {
        }

        /// <summary>
        /// The literal matches the type name, and VRMMapper publishes this event under this value.
        /// </summary>
        public static string TOPIC = "MappedVRMConfiguration";
    }
}
