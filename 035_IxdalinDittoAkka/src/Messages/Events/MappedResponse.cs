/*
 * Two message records carry either a mapped payload or the exception that stopped the mapping, one
 * for a device health feature and one for an active sensor property. Each constructor hands the
 * requestor id and its one value to the MappedResponse base.
 */
namespace Ixdalin.Ditto.Akka.Messages.Events
{
    using DTO.Interface;
    using Foundation.Akka;
    using System;

    public record MappedDeviceHealthActiveSensorProperty : MappedResponse<IPayload, Exception>
    {
        public MappedDeviceHealthActiveSensorProperty(Guid requestorId, IPayload result) : base(requestorId, result) { }
        public MappedDeviceHealthActiveSensorProperty(Guid requestorId, Exception cause) : base(requestorId, cause) { }
    }

    public record MappedDeviceHealthFeature : MappedResponse<IPayload, Exception>
    {
        public MappedDeviceHealthFeature(Guid requestorId, IPayload result) : base(requestorId, result) { }
        public MappedDeviceHealthFeature(Guid requestorId, Exception cause) : base(requestorId, cause) { }
    }
}
