using System.Text;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Ixdalin.BelraRo.Akka.Messages.Commands.Contract;

/// <summary>
/// Requests commands. <strong>Immutable</strong>. Properties <see cref="MessageIdentifiable{T}.CorrelationId"/> is <strong>mandatory</strong>.
/// </summary>
/// <see cref="MessageIdentifiable{T}"/>
[PublicAPI]
public abstract record DeviceOperationRaw : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Create a new instance of a device request command.
    /// </summary>
    /// <param name="correlationId">The message id.</param>
    /// <param name="content"> The json with the message content needed by the hubiAdapter to build the full message.</param>
    /// <exception cref="ArgumentNullException">Thrown when argument is <strong>default</strong> or <strong>null</strong>.</exception>
    public DeviceOperationRaw(Guid correlationId, byte[] content) : base(correlationId)
    {
        // Only null is rejected. An empty array is accepted.
        ArgumentNullException.ThrowIfNull(content);
        // The array is kept as given, without a copy, and record equality compares it by
        // reference. Two messages with equal bytes are therefore unequal unless they share the
        // same array.
        Content = content;
    }

    /// <summary>
    /// The json with the message content needed by the hubiAdapter to build the full message.
    /// </summary>
    [JsonProperty]
    public byte[] Content { get; }

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(nameof(DeviceOperationRaw));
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
        builder.Append("Content = ");
        // This writes the array's type name, not its bytes.
        builder.Append((object?)Content);
        return true;
    }
}
