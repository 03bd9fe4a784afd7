/*
 * Reply message pairing a requester id with a Result holding hardware details on success or an
 * exception on failure.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using DTO.Interface;
    using Foundation;
    using System;

    public record MappedHardwareInfo(Guid RequesterId, Result<IHardwareDetails, Exception> Info)
    {
        public MappedHardwareInfo(Guid requesterId, IHardwareDetails result) : this(requesterId, Result.Ok<IHardwareDetails, Exception>(result)) { }

        public MappedHardwareInfo(Guid requesterId, Exception error) : this(requesterId, Result.Error<IHardwareDetails, Exception>(error)) { }
    }
}
