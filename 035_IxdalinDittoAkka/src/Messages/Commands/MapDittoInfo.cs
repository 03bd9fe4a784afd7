using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

/// <summary>
/// Record equality compares Content by array reference, so equal bytes held in different arrays
/// never match.
/// </summary>
public record MapDittoInfo 
{
    public MapDittoInfo(Guid requestorId, byte[] content)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        Content = content.ThrowIfNull(nameof(content));
    }

    public MapDittoInfo(byte[] content) : this(Guid.NewGuid(), content) { }

    /// <summary>
    /// Used to request Ditto for a specific info map.
    /// </summary>
    public Guid RequestorId { get; }

    public byte[] Content { get; }
}
