/*
 * Reply message pairing a requester id with a Result that holds either hard drive details, via
 * Result.Ok, or the exception raised, via Result.Error.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using DTO.Interface;
    using Foundation;
    using System;

    public record MappedHardwareDrivesInfo(Guid RequesterId, Result<IHardwareDrivesDetails, Exception> Info)
    {
        public MappedHardwareDrivesInfo(Guid requesterId, IHardwareDrivesDetails result) : this(requesterId, Result.Ok<IHardwareDrivesDetails, Exception>(result)) { }

        public MappedHardwareDrivesInfo(Guid requesterId, Exception error) : this(requesterId, Result.Error<IHardwareDrivesDetails, Exception>(error)) { }
    }
}
