/*
 * Event reporting the result of mapping operating system details. It pairs a correlation Guid with
 * a Result that holds either OperatingSystemDetails or an Exception, and the base record stores
 * both.
 */
using System;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Messages.Contract;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;
using ServiceBus.Akka.Features.PeerToPeer.DTO;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Events;

public sealed record MappedOperatingSystem : MappedEventResult<Guid, OperatingSystemDetails, Exception>
{
    /// <summary>
    /// Because TOPIC is a const, its value is compiled into every caller that reads it, unlike the
    /// static readonly topics in the other messages.
    /// </summary>
    public const string TOPIC = "MappedOperatingSystem";

    public MappedOperatingSystem(Guid CorrelationId, Result<OperatingSystemDetails, Exception> Outcome)
        : base(CorrelationId, Outcome)
    {
    }

    public void Deconstruct(out Guid CorrelationId, out Result<OperatingSystemDetails, Exception> Outcome)
    {
        CorrelationId = this.CorrelationId;
        Outcome = this.Outcome;
    }
}
