/*
 * Result event for mapping a software-updatable feature: one constructor carries the mapped
 * PayloadDetails and the other the Exception that stopped the mapping, both tied to a correlation
 * id.
 */
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events
{
    public record MappedSoftwareUpdatableFeature : MappedEvent<PayloadDetails, Exception>
    {
        public MappedSoftwareUpdatableFeature(Guid correlationId, PayloadDetails outcome)
            : base(correlationId, outcome)
        {
        }

        public MappedSoftwareUpdatableFeature(Guid correlationId, Exception error)
            : base(correlationId, error)
        {
        }
    }
}
