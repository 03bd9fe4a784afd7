namespace Ixdalin.BelraRo.Akka.Messages.Events;

using Foundation;

/// <summary>
///     Event for connection updated.
/// </summary>
public record ConnectionUpdated
{
    private readonly byte[] _content;

    /// <summary>
    ///     Ctor.
    /// </summary>
    /// <param name="content">
    ///     Payload.
    /// </param>
    public ConnectionUpdated(byte[] content)
    {
        // A null payload is rejected at construction, so handlers can read Content without
        // checking.
        _content = content.ThrowIfNull(nameof(content));
    }

    /// <summary>
    ///     Payload.
    /// </summary>
    public byte[] Content => _content;
}
