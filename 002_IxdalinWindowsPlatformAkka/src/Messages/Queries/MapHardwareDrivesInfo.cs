/*
 * Query message with a requester id; the parameterless constructor generates a fresh Guid.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using System;

    public record MapHardwareDrivesInfo(Guid RequesterId) { public MapHardwareDrivesInfo() : this(Guid.NewGuid()) { } }
}
