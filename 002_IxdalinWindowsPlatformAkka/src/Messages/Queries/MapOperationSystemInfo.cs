/*
 * Query message with a requester id; the parameterless form creates a new Guid.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries
{
    using System;

    public record MapOperationSystemInfo(Guid RequesterId) { public MapOperationSystemInfo() : this(Guid.NewGuid()) { } }
}
