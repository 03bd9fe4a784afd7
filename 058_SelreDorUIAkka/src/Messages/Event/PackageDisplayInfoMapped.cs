/*
 * Event records reporting the result of mapping package display information for a requester
 * identified by a Guid. The Result holds either a PackageDisplayInfoRepresentation or a
 * MapPackageDisplayInfoFailed carrying a message. The overloads wrap one side and chain to the
 * primary constructor.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using System;
    using Ixdalin.Foundation;
    using SelreDor.UI.Akka.ValueObject;

    public record PackageDisplayInfoMapped
    {
        /// <summary>
        /// Neither the id nor the result is null-checked here. RequestorId travels with the result
        /// so the two stay paired.
        /// </summary>
        public PackageDisplayInfoMapped(Guid requestorId, Result<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed> info)
        {
            this.RequestorId = requestorId;
            this.Info = info;
        }

        public PackageDisplayInfoMapped(Guid requestorId, PackageDisplayInfoRepresentation result) :
            this(requestorId, Result.Ok<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed>(result))
        {
        }

        public PackageDisplayInfoMapped(Guid requestorId, MapPackageDisplayInfoFailed error) : this(requestorId, Result.Error<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed>(error))
        {
        }

        public Guid RequestorId { get; }

        public Result<PackageDisplayInfoRepresentation, MapPackageDisplayInfoFailed> Info { get; }
    }

    /// <summary>
    /// Error side of the display-info Result; the message is stored as given.
    /// </summary>
    public record MapPackageDisplayInfoFailed
    {
        public MapPackageDisplayInfoFailed(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
