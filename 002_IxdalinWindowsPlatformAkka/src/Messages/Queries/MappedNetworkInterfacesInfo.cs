/*
 * Reply message pairing a requester id with a Result that holds either network interface details
 * or the exception that stopped them from being gathered.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using DTO.Interface;
    using Foundation;
    using System;

    public record MappedNetworkInterfacesInfo(Guid RequesterId, Result<INetworkInterfacesDetails, Exception> Info)
    {
        public MappedNetworkInterfacesInfo(Guid requesterId, INetworkInterfacesDetails result) : this(requesterId, Result.Ok<INetworkInterfacesDetails, Exception>(result)) { }

        public MappedNetworkInterfacesInfo(Guid requesterId, Exception error) : this(requesterId, Result.Error<INetworkInterfacesDetails, Exception>(error)) { }
    }
}
