using System.Text;
using ServiceBus.Akka.Features.Subscription.DTO;
using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.Subscription.Messages.Events;

/// <summary>
///   Represents an event indicating that a collection of packages has been installed.
/// </summary>
/// <remarks>
///   Anti-Corruption Layer (ACL): Adoption of Software Bill 
///   of Material (SBOM)/Common Security and Trust Model (CoSTM) idea (in AKKA project).
/// </remarks>
public record CollectedPackagesInstalled : MessageIdentifiable<Guid>, IEquatable<CollectedPackagesInstalled>
{
  /// <summary>
  /// Filled from a new dictionary at construction, so later changes to the caller's sequence do not
  /// show here. A duplicate key throws ArgumentException.
  /// </summary>
  private readonly IReadOnlyDictionary<string, PackageSummary> _Packages;

  protected override Type EqualityContract => typeof(CollectedPackagesInstalled);

  // Marked as 'public' because we need to create an event of type CollectedPackagesInstalled to publish to other systems.
  public CollectedPackagesInstalled( Guid correlationId
                                   , IEnumerable<KeyValuePair<string, PackageSummary>> packages )
    : base( correlationId ) =>
    _Packages = ( packages ?? throw new ArgumentNullException( nameof( packages ) ) )
                .ToDictionary( kvp => kvp.Key, kvp => kvp.Value ).AsReadOnly();

  /// <summary>
  /// The class name as a string; renaming the class changes this value.
  /// </summary>
  public static readonly string TOPIC = nameof( CollectedPackagesInstalled );
  public IReadOnlyDictionary<string, PackageSummary> Packages => _Packages;

  #region Boilerplate
  public override string ToString()
  {
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append("CollectedPackagesInstalled");
    stringBuilder.Append(" { ");
    if (PrintMembers(stringBuilder))
    {
      stringBuilder.Append(' ');
    }

    stringBuilder.Append('}');
    return stringBuilder.ToString();
  }

  protected override bool PrintMembers(StringBuilder builder)
  {
    if (base.PrintMembers(builder))
    {
      builder.Append(", ");
    }

    builder.Append("Packages = ");
    // Appends the dictionary's own ToString, which gives its type name rather than the entries.
    builder.Append((object)Packages);
    return true;
  }

  public override int GetHashCode()
  {
    // The default comparer for the dictionary interface compares by reference. Two events built
    // from identical packages are unequal; only an instance and its copies, which share the
    // dictionary, compare equal.
    return base.GetHashCode() * -1521134295 + EqualityComparer<IReadOnlyDictionary<string, PackageSummary>>.Default.GetHashCode(_Packages);
  }

  public virtual bool Equals(CollectedPackagesInstalled other)
  {
    return (object)this == other || (base.Equals(other) && EqualityComparer<IReadOnlyDictionary<string, PackageSummary>>.Default.Equals(_Packages, other._Packages));
  }

  public override CollectedPackagesInstalled ToCopy() =>
    new CollectedPackagesInstalled( this );

  protected CollectedPackagesInstalled(CollectedPackagesInstalled original)
  : base(original)
  {
    // Shares the dictionary rather than copying it, which keeps the copy equal to the original.
    _Packages = original._Packages;
  }
  #endregion
}
