/*
 * Event records reporting the result of mapping a package description for a requester identified
 * by a Guid. The Result holds either an IPackageDescriptionSummary or a
 * MapPackageDescriptionFailed carrying a message. The overloads wrap one side and chain to the
 * primary constructor.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using System;
    using Ixdalin.Foundation;
    using SelreDor.UI.Akka.ValueObject.Contract;

    public record PackageDescriptionMapped
    {
        /// <summary>
        /// Neither the id nor the result is checked for null here, unlike the validated events.
        /// RequestorId is stored alongside the result it came with.
        /// </summary>
        public PackageDescriptionMapped(Guid requestorId, Result<IPackageDescriptionSummary, MapPackageDescriptionFailed> info)
        {
            this.RequestorId = requestorId;
            this.Info = info;
        }

        public PackageDescriptionMapped(Guid requestorId, IPackageDescriptionSummary result) :
            this(requestorId, Result.Ok<IPackageDescriptionSummary, MapPackageDescriptionFailed>(result))
        {
        }

        public PackageDescriptionMapped(Guid requestorId, MapPackageDescriptionFailed error) : this(requestorId, Result.Error<IPackageDescriptionSummary, MapPackageDescriptionFailed>(error))
        {
        }

        public Guid RequestorId { get; }

        public Result<IPackageDescriptionSummary, MapPackageDescriptionFailed> Info { get; }
    }

    /// <summary>
    /// Error side of the mapping Result; the message is stored unchecked.
    /// </summary>
    public record MapPackageDescriptionFailed
    {
        public MapPackageDescriptionFailed(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
