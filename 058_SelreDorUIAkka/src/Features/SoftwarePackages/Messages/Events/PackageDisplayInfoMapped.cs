/*
 * Event carrying the result of mapping package display info, tagged with a Guid correlation id so
 * a reply can be matched to its request; the Result holds either the mapped representation or the
 * failure.
 */
using System;
using Ixdalin.Foundation;
using SelreDor.UI.CrossCutting.Messages.Contract;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events
{
    internal record PackageDisplayInfoMapped : MessageIdentifiable<Guid>
    {
        public PackageDisplayInfoMapped(Guid correlationId, Result<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed> info)
            : base(correlationId)
        {
            Info = info;
        }

        /// <summary>
        /// These convenience constructors wrap a plain value or error in the Result and chain to
        /// the primary constructor.
        /// </summary>
        public PackageDisplayInfoMapped(Guid correlationId, PackageDisplayInfoRepresentation result)
            : this(correlationId, Result.Ok<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed>(result))
        {
        }

        public PackageDisplayInfoMapped(Guid correlationId, MapPackageDisplayInfoFailed error)
            : this(correlationId, Result.Error<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed>(error))
        {
        }

        public Result<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed> Info { get; }
    }
}
