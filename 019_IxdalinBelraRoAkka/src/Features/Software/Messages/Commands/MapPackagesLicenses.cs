/*
 * Message record with only a correlation id, which it passes to the MessageIdentifiable base.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Messages.Contract;

    public record MapPackagesLicenses(Guid correlationId)
        : MessageIdentifiable<Guid>(correlationId)
            , IEquatable<MapPackagesLicenses>
    {
        /// <summary>
        /// Set to the type name, so a rename changes the topic string.
        /// </summary>
        public static readonly string TOPIC = nameof(MapPackagesLicenses);
    }
}
