/*
 * An event reporting the outcome of a package installation under a correlation id. The two
 * convenience constructors build the Result, so callers pass either the packages or an exception
 * directly.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;

/// <summary>
/// Outcome holds the installed packages or the exception.
/// </summary>
public record MappedPackagesInstalled(Guid CorrelationId, Result<IReadOnlyCollection<PackageDetails>, Exception> Outcome)
    : MappedEventResult<Guid, IReadOnlyCollection<PackageDetails>, Exception>(CorrelationId, Outcome)
{
    /// <summary>
    /// Equals the record's type name, "MappedPackagesInstalled"; SubscriberManager publishes the
    /// event under this topic.
    /// </summary>
    public static readonly string TOPIC = nameof(MappedPackagesInstalled);

    public MappedPackagesInstalled(Guid correlationId, IReadOnlyCollection<PackageDetails> packages) : this(correlationId,
        Result.Ok(packages))
    {
    }

    public MappedPackagesInstalled(Guid correlationId, Exception ex) : this(correlationId,
        Result.Error<IReadOnlyCollection<PackageDetails>>(ex))
    {
    }
}
