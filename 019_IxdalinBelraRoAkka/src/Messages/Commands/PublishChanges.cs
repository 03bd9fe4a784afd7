using System.Text;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Ixdalin.BelraRo.Akka.Messages.Commands;

/// <summary>
/// Message sent to the RootUserActor to inform publish changes related to DPS <br />
/// <strong>Both properties are <see cref="IReadOnlyCollection{T}.Count"/> mandatory</strong>.
/// <see cref="MessageIdentifiable{T}"/>.
/// </summary>
[PublicAPI]
public record PublishChanges : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Create a new instance of a publish changes.
    /// </summary>
    /// <param name="correlationId">The message id.</param>
    /// <param name="change">A single change in JSON format.</param>
    /// <exception cref="ArgumentNullException">Thrown when argument is <strong>default</strong> or <strong>null</strong>.</exception>
    [JsonConstructor]
    public PublishChanges(Guid correlationId, string change) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(change);

        // Empty and whitespace-only text is rejected too, with an ArgumentNullException that names
        // no parameter.
        if (string.IsNullOrWhiteSpace(change))
        {
            throw new ArgumentNullException();
        }

        // A single change becomes a one-element read-only list, so both constructors expose the
        // same shape.
        Changes = new[] { change }.ToList().AsReadOnly();
    }

    /// <summary>
    /// Create a new instance of a publish changes.
    /// </summary>
    /// <param name="correlationId">The message id.</param>
    /// <param name="changes">The changes in JSON format.</param>
    /// <exception cref="ArgumentNullException">Thrown when argument is <strong>default</strong> or <strong>null</strong>.</exception>
    public PublishChanges(Guid correlationId, IEnumerable<string> changes) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(changes);

        // ToList copies the sequence, so later edits to the source do not show here. Entries are
        // not checked: an empty sequence and null or blank entries are accepted.
        Changes = changes.ToList().AsReadOnly();
    }

    /// <summary>
    /// List of changes in JSON format.
    /// </summary>
    public IReadOnlyCollection<string> Changes { get; }

    /// <summary>
    /// Include to topic
    /// </summary>
    public static readonly string TOPIC = nameof(PublishChanges);

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(nameof(PublishChanges));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(" ");
        }
        builder.Append("}");
        return builder.ToString();
    }

    /// <inheritdoc/>
    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        builder.Append("Changes = ");
        // Append(object) writes the collection's type name, not its entries.
        builder.Append(Changes);
        return true;
    }
}
