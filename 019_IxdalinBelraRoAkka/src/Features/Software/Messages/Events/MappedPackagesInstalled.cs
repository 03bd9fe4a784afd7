/*
 * Reports installed packages as a read-only map from name to details, tied to a correlation Guid.
 */
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;

public record MappedPackagesInstalled : MessageIdentifiable<Guid>
{
  private readonly IReadOnlyDictionary<string, PackageDetails> _packages;

  public MappedPackagesInstalled(Guid correlationId, IEnumerable<KeyValuePair<string, PackageDetails>> packages) :
    base(correlationId)
  {
    ArgumentNullException.ThrowIfNull(packages);
    // Copying into a new dictionary means later changes to the source don't show here, and two
    // pairs with the same key make this throw ArgumentException.
    _packages = packages.ToDictionary(
      keySelector: kvp => kvp.Key,
      elementSelector: kvp => kvp.Value
    ).AsReadOnly();
  }

  public IReadOnlyDictionary<string, PackageDetails> Packages => _packages;

  public static readonly string TOPIC = nameof(MappedPackagesInstalled);
}
