/*
 * Message record that carries only a correlation id, which goes to the MessageIdentifiable base.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Messages.Contract;

    public record MapPackagesInstalled(Guid correlationId)
        : MessageIdentifiable<Guid>(correlationId)
            , IEquatable<MapPackagesInstalled>
    {
        /// <summary>
        /// Set to the type name, so renaming the record also renames the topic.
        /// </summary>
        public static readonly string TOPIC = nameof(MapPackagesInstalled);
    }
}
