/*
 * Immutable event record that reports the result of validating a manifests repository. Along with
 * the correlation id from its base, it carries the repository path and a ScoopBucketStatus.
 * Equality, hashing and printing defer to the base first and then add path and status. So equal
 * events share type, correlation id, path and status.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ixdalin.Scoop.Akka.Features.Manifest;
using Ixdalin.Scoop.Akka.Messages.Contract;
using Ixdalin.Scoop.Akka.Messages.Contract.Events;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Events;


/// <summary>
///     Reports the validation status of a manifests repository.
/// </summary>
public record ManifestsRepositoryValidated : MessageIdentifiable<Guid>, IEquatable<ManifestsRepositoryValidated?>
{
    private readonly string m_RepositoryPath;
    /// <inheritdoc />
    protected override System.Type EqualityContract => typeof(ManifestsRepositoryValidated);

    /// <summary>
    /// Only status is checked for null. repositoryPath is stored as given, null included, and is
    /// used unchanged in printing, hashing and equality.
    /// </summary>
    public ManifestsRepositoryValidated(Guid correlationId, string repositoryPath, ScoopBucketStatus status) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(status);
        this.Status = status;
        this.m_RepositoryPath = repositoryPath;
    }
    public string RepositoryPath => this.m_RepositoryPath;

    /// <summary>
    /// Status.Success tells whether the repository passed; of the bucket statuses, only OK carries
    /// true.
    /// </summary>
    public ScoopBucketStatus Status { get; }

    /// <inheritdoc />
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("ManifestsRepositoryValidated");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
            stringBuilder.Append(' ');
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base contributes the CorrelationId entry, so a result reads
        // ManifestsRepositoryValidated { CorrelationId = ..., RepositoryPath = p, Status = ... }.
        if (base.PrintMembers(builder))
            builder.Append(", ");
        builder.Append("RepositoryPath = ");
        builder.Append(this.RepositoryPath);
        builder.Append(", Status = ");
        builder.Append(this.Status);
        return true;
    }

    /// <summary>

    /// <inheritdoc />
    public override int GetHashCode() => ((base.GetHashCode() * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.m_RepositoryPath)) * -1521134295 + EqualityComparer<ScoopBucketStatus>.Default.GetHashCode(this.Status);


    /// <inheritdoc />
    public virtual bool Equals(ManifestsRepositoryValidated? other) => ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<string>.Default.Equals(this.m_RepositoryPath, other!.m_RepositoryPath) && EqualityComparer<ScoopBucketStatus>.Default.Equals(this.Status, other.Status));

    /// <summary>
    /// Initializes a new instance of the <see cref="ManifestsRepositoryValidated"/> class by copying another instance.
    /// </summary>
    /// <param name="original">The original instance to be copied.</param>
    protected ManifestsRepositoryValidated(ManifestsRepositoryValidated original) : base(original)
    {
        // Copies path and status, so a with-expression clone compares equal to its source.
        this.m_RepositoryPath = original.m_RepositoryPath;
        this.Status = original.Status;
    }
}
