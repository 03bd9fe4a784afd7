/*
 * Immutable event record that carries the result of checking one application's manifest. Along
 * with the correlation id from its base, it holds the app name, the repository path the manifest
 * was looked up in, and a ScoopManifestStatus. Equality, hashing and ToString each run the base
 * record's version first and then add these three fields. So two events are equal only when type,
 * correlation id, name, path and status all match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ixdalin.Scoop.Akka.Features.Manifest;
using Ixdalin.Scoop.Akka.Messages.Contract;
using Ixdalin.Scoop.Akka.Messages.Contract.Events;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Events;



/// <summary>
///    Reports the validation status of an application manifest.
/// </summary>
public record ManifestValidated : MessageIdentifiable<Guid>, IEquatable<ManifestValidated?>
{
    private readonly string m_AppName;
    private readonly string m_RepositoryPath;

    /// <summary>
    /// Status and appName are checked, and both a null and a whitespace-only appName raise
    /// ArgumentNullException. repositoryPath is not checked, so null is stored as given.
    /// </summary>
    public ManifestValidated(Guid correlationId, string? appName, string? repositoryPath, ScoopManifestStatus status) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(appName);
        if (string.IsNullOrWhiteSpace(appName))
            throw new ArgumentNullException(nameof(appName));

        this.m_AppName = appName;
        this.m_RepositoryPath = repositoryPath!;
        this.Status = status;
    }

    /// <inheritdoc />
    protected override Type EqualityContract => typeof(ManifestValidated);

    /// <summary>
    /// AppName is never null or blank, because the constructor rejects those values; RepositoryPath
    /// may be null.
    /// </summary>
    public string AppName => this.m_AppName;

    public string RepositoryPath => this.m_RepositoryPath;

    public ScoopManifestStatus Status { get; }

    /// <inheritdoc />
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("ManifestValidated");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
            stringBuilder.Append(' ');
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base writes the CorrelationId entry first, so the output reads ManifestValidated {
        // CorrelationId = ..., AppName = a, RepositoryPath = p, Status = ... }.
        if (base.PrintMembers(builder))
            builder.Append(", ");
        builder.Append("AppName = ");
        builder.Append(this.AppName);
        builder.Append(", RepositoryPath = ");
        builder.Append(this.RepositoryPath);
        builder.Append(", Status = ");
        builder.Append(this.Status);
        return true;
    }

    /// <summary>

    /// <inheritdoc />
    public override int GetHashCode() => (((base.GetHashCode() * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.m_AppName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.m_RepositoryPath)) * -1521134295 + EqualityComparer<ScoopManifestStatus>.Default.GetHashCode(this.Status);


    /// <inheritdoc />
    public virtual bool Equals(ManifestValidated? other) => ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<string>.Default.Equals(this.m_AppName, other!.m_AppName) && EqualityComparer<string>.Default.Equals(this.m_RepositoryPath, other.m_RepositoryPath) && EqualityComparer<ScoopManifestStatus>.Default.Equals(this.Status, other.Status));

    /// <summary>
    /// Initializes a new instance of the <see cref="ManifestValidated"/> class by copying another instance.
    /// </summary>
    /// <param name="original">The original instance to be copied.</param>
    protected ManifestValidated(ManifestValidated original) : base(original)
    {
        // Copies every field, so a clone made by a with-expression holds the same values and
        // compares equal to its source.
        this.m_AppName = original.m_AppName;
        this.m_RepositoryPath = original.m_RepositoryPath;
        this.Status = original.Status;
    }
}
