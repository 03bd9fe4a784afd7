/*
 * Defines an immutable event that reports one step of a package installation: the package and
 * sub-package, an InstallationOperationStatus, a progress value, a timeout and optional
 * DownloadDetails, all keyed by the Guid correlation id inherited from MessageIdentifiable. The
 * record writes out by hand the members a record would otherwise get generated. ToString,
 * PrintMembers, GetHashCode, Equals, the copy constructor and Deconstruct each walk the properties
 * in the same order. Adding a property therefore means adding it to the constructor and to every
 * one of those members, or copies, equality and printing will silently ignore it.
 */
using System.Text;
using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.Subscription.Messages.Events;

/// <summary>
/// Sealed, so no subclass can override the equality or copy members below.
/// </summary>
public sealed record PackageInstallationStatusChanged : MessageIdentifiable<Guid>, IEquatable<PackageInstallationStatusChanged>
{
  /// <summary>
  /// Parameter order here is the order Deconstruct hands values back in. Callers that omit
  /// DownloadDetails get null. No string argument is checked, so null strings are stored as given.
  /// </summary>
  public PackageInstallationStatusChanged( Guid CorrelationId
                                         , string InstallationCorrelationId
                                         , string PackageName
                                         , string PackageVersion
                                         , string PackageDisplayName
                                         , InstallationOperationStatus Status
                                         , string SenderMessage
                                         , string SubPackageName
                                         , string SubPackageVersion
                                         , string SubPackageDisplayName
                                         , int Progress
                                         , TimeSpan Timeout
                                         , DownloadDetails? DownloadDetails = null )
    : base( CorrelationId )
  {
    this.InstallationCorrelationId = InstallationCorrelationId;
    this.PackageName = PackageName;
    this.PackageVersion = PackageVersion;
    this.PackageDisplayName = PackageDisplayName;
    this.Status = Status;
    this.SenderMessage = SenderMessage;
    this.SubPackageName = SubPackageName;
    this.SubPackageVersion = SubPackageVersion;
    this.SubPackageDisplayName = SubPackageDisplayName;
    this.Progress = Progress;
    this.Timeout = Timeout;
    this.DownloadDetails = DownloadDetails;
  }

  /// <summary>
  /// The topic string is the type name itself, so renaming the type also changes the topic it is
  /// published under.
  /// </summary>
  public static readonly string TOPIC = nameof( PackageInstallationStatusChanged );

  /// <summary>
  /// Both sides of Equals compare this value, so an instance never equals a different record type
  /// that happens to carry the same CorrelationId.
  /// </summary>
  protected override Type EqualityContract => typeof( PackageInstallationStatusChanged );

  /// <summary>
  /// Init-only: values come from the constructors or from a with expression and cannot change
  /// afterwards.
  /// </summary>
  public string InstallationCorrelationId { get; init; }
  public string PackageName { get; init; }
  public string PackageVersion { get; init; }
  public string PackageDisplayName { get; init; }
  public InstallationOperationStatus Status { get; init; }
  public string SenderMessage { get; init; }
  public string SubPackageName { get; init; }
  public string SubPackageVersion { get; init; }
  public string SubPackageDisplayName { get; init; }
  public int Progress { get; init; }
  public TimeSpan Timeout { get; init; }
  /// <summary>
  /// Null when the optional constructor argument is omitted; two nulls compare as equal in Equals.
  /// </summary>
  public DownloadDetails? DownloadDetails { get; init; }

  /// <summary>
  /// Produces text such as PackageInstallationStatusChanged { CorrelationId = ...,
  /// InstallationCorrelationId = ..., ..., DownloadDetails = ... }, with the base writing the
  /// CorrelationId part first.
  /// </summary>
  public override string ToString()
  {
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append( "PackageInstallationStatusChanged" );
    stringBuilder.Append( " { " );
    if ( PrintMembers( stringBuilder ) )
    {
      stringBuilder.Append( ' ' );
    }

    stringBuilder.Append( '}' );
    return stringBuilder.ToString();
  }

  protected override bool PrintMembers( StringBuilder builder )
  {
    // The base writes CorrelationId and returns true, so the separator is always added before this
    // type's fields.
    if ( base.PrintMembers( builder ) )
    {
      builder.Append( ", " );
    }

    builder.Append( "InstallationCorrelationId = " ).Append( (object)InstallationCorrelationId );
    builder.Append( ", PackageName = " ).Append( (object)PackageName );
    builder.Append( ", PackageVersion = " ).Append( (object)PackageVersion );
    builder.Append( ", PackageDisplayName = " ).Append( (object)PackageDisplayName );
    builder.Append( ", Status = " ).Append( (object)Status );
    builder.Append( ", SenderMessage = " ).Append( (object)SenderMessage );
    builder.Append( ", SubPackageName = " ).Append( (object)SubPackageName );
    builder.Append( ", SubPackageVersion = " ).Append( (object)SubPackageVersion );
    builder.Append( ", SubPackageDisplayName = " ).Append( (object)SubPackageDisplayName );
    builder.Append( ", Progress = " ).Append( Progress.ToString() );
    // TimeSpan's default text, for example 00:00:30 for a 30-second timeout.
    builder.Append( ", Timeout = " ).Append( Timeout.ToString() );
    // A null DownloadDetails appends nothing, leaving only the label.
    builder.Append( ", DownloadDetails = " ).Append( (object?)DownloadDetails );
    return true;
  }

  public override int GetHashCode()
  {
    // Each step multiplies the running hash by this factor and adds one property's hash, starting
    // from the base hash of EqualityContract and CorrelationId. Properties are taken in the same
    // order Equals compares them, so equal instances produce equal hashes.
    const int factor = -1521134295;
    int hash = base.GetHashCode();
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( InstallationCorrelationId );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( PackageName );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( PackageVersion );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( PackageDisplayName );
    hash = hash * factor + EqualityComparer<InstallationOperationStatus>.Default.GetHashCode( Status );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( SenderMessage );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( SubPackageName );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( SubPackageVersion );
    hash = hash * factor + EqualityComparer<string>.Default.GetHashCode( SubPackageDisplayName );
    hash = hash * factor + EqualityComparer<int>.Default.GetHashCode( Progress );
    hash = hash * factor + EqualityComparer<TimeSpan>.Default.GetHashCode( Timeout );
    // A null DownloadDetails is accepted by the default comparer.
    hash = hash * factor + EqualityComparer<DownloadDetails?>.Default.GetHashCode( DownloadDetails );
    return hash;
  }

  public bool Equals( PackageInstallationStatusChanged? other )
  {
    // Reference equality short-circuits first. Otherwise base.Equals rejects a null other, a
    // different EqualityContract or a different CorrelationId before any property of other is
    // read. Only then is every property compared: strings ordinally, and DownloadDetails by its
    // record value equality.
    return (object)this == other
           || ( base.Equals( other )
                && EqualityComparer<string>.Default.Equals( InstallationCorrelationId, other.InstallationCorrelationId )
                && EqualityComparer<string>.Default.Equals( PackageName, other.PackageName )
                && EqualityComparer<string>.Default.Equals( PackageVersion, other.PackageVersion )
                && EqualityComparer<string>.Default.Equals( PackageDisplayName, other.PackageDisplayName )
                && EqualityComparer<InstallationOperationStatus>.Default.Equals( Status, other.Status )
                && EqualityComparer<string>.Default.Equals( SenderMessage, other.SenderMessage )
                && EqualityComparer<string>.Default.Equals( SubPackageName, other.SubPackageName )
                && EqualityComparer<string>.Default.Equals( SubPackageVersion, other.SubPackageVersion )
                && EqualityComparer<string>.Default.Equals( SubPackageDisplayName, other.SubPackageDisplayName )
                && EqualityComparer<int>.Default.Equals( Progress, other.Progress )
                && EqualityComparer<TimeSpan>.Default.Equals( Timeout, other.Timeout )
                && EqualityComparer<DownloadDetails?>.Default.Equals( DownloadDetails, other.DownloadDetails ) );
  }

  /// <summary>
  /// Builds a new instance through the private copy constructor; the strings and the
  /// DownloadDetails reference are shared with the original, not cloned.
  /// </summary>
  public override PackageInstallationStatusChanged ToCopy() =>
    new PackageInstallationStatusChanged( this );

  /// <summary>
  /// base(original) copies CorrelationId through MessageIdentifiable's record copy constructor; the
  /// remaining properties are copied here one by one.
  /// </summary>
  private PackageInstallationStatusChanged( PackageInstallationStatusChanged original )
    : base( original )
  {
    InstallationCorrelationId = original.InstallationCorrelationId;
    PackageName = original.PackageName;
    PackageVersion = original.PackageVersion;
    PackageDisplayName = original.PackageDisplayName;
    Status = original.Status;
    SenderMessage = original.SenderMessage;
    SubPackageName = original.SubPackageName;
    SubPackageVersion = original.SubPackageVersion;
    SubPackageDisplayName = original.SubPackageDisplayName;
    Progress = original.Progress;
    Timeout = original.Timeout;
    DownloadDetails = original.DownloadDetails;
  }

  /// <summary>
  /// Lets callers write var (id, installId, name, ...) = evt; the thirteen outputs follow the
  /// constructor's parameter order.
  /// </summary>
  public void Deconstruct( out Guid CorrelationId
                         , out string InstallationCorrelationId
                         , out string PackageName
                         , out string PackageVersion
                         , out string PackageDisplayName
                         , out InstallationOperationStatus Status
                         , out string SenderMessage
                         , out string SubPackageName
                         , out string SubPackageVersion
                         , out string SubPackageDisplayName
                         , out int Progress
                         , out TimeSpan Timeout
                         , out DownloadDetails? DownloadDetails )
  {
    CorrelationId = this.CorrelationId;
    InstallationCorrelationId = this.InstallationCorrelationId;
    PackageName = this.PackageName;
    PackageVersion = this.PackageVersion;
    PackageDisplayName = this.PackageDisplayName;
    Status = this.Status;
    SenderMessage = this.SenderMessage;
    SubPackageName = this.SubPackageName;
    SubPackageVersion = this.SubPackageVersion;
    SubPackageDisplayName = this.SubPackageDisplayName;
    Progress = this.Progress;
    Timeout = this.Timeout;
    DownloadDetails = this.DownloadDetails;
  }
}

/// <summary>
/// Positional record, so its three ints get generated value equality, which is what
/// PackageInstallationStatusChanged relies on when comparing DownloadDetails.
/// </summary>
public sealed record DownloadDetails(int SubPackageSizeInMB, int SubPackageProgress, int GlobalProgress);
