/*
 * Query message with a requester id, defaulting to a newly generated Guid.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using System;

    public record MapNetworkInterfacesInfo(Guid RequesterId) { public MapNetworkInterfacesInfo() : this(Guid.NewGuid()) { } }
}
