/*
 * Reports package license details as a read-only list tied to a correlation Guid.
 */
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;

public record MappedPackagesLicenses : MessageIdentifiable<Guid>
{
  private readonly IReadOnlyCollection<PackageLicenseDetails> _licenses;

  public MappedPackagesLicenses(Guid correlationId, IEnumerable<PackageLicenseDetails> licenses) : base(correlationId)
  {
    ArgumentNullException.ThrowIfNull(licenses);
    // ToList reads the sequence once and keeps its order and any duplicates, so later changes to
    // the source aren't seen.
    _licenses = licenses.ToList().AsReadOnly();
  }

  public IReadOnlyCollection<PackageLicenseDetails> Licenses => _licenses;

  public static readonly string TOPIC = nameof(MappedPackagesLicenses);
}
