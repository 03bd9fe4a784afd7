/*
 * Event carrying the outcome of mapping a package description: either a summary or a failure, tied
 * to a correlation id through the base message type. The two convenience constructors wrap a plain
 * summary or error in the Result.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;
using SelreDor.UI.CrossCutting.Messages.Contract;
using System;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events
{
    internal sealed record PackageDescriptionMapped : MessageIdentifiable<Guid>
    {
        public PackageDescriptionMapped(Guid correlationId, Result<PackageDescriptionSummary, MapPackageDescriptionFailed> info)
            : base(correlationId)
        {
            Info = info;
        }
        public PackageDescriptionMapped(Guid correlationId, PackageDescriptionSummary result)
            : this(correlationId, Result.Ok<PackageDescriptionSummary, MapPackageDescriptionFailed>(result))
        { }
        public PackageDescriptionMapped(Guid correlationId, MapPackageDescriptionFailed error)
            : this(correlationId, Result.Error<PackageDescriptionSummary, MapPackageDescriptionFailed>(error))
        { }
        public Result<PackageDescriptionSummary, MapPackageDescriptionFailed> Info { get; }
    }


    /// <summary>
    /// Error side of Info; it carries only a message.
    /// </summary>
    public sealed record MapPackageDescriptionFailed(string Message);
}
