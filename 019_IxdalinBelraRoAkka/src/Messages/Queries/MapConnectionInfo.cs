namespace Ixdalin.BelraRo.Akka.Messages.Queries;

using Ixdalin.Foundation;

/// <summary>
///     Query for map connection info.
/// </summary>
public record MapConnectionInfo
{
    private readonly IReadOnlyCollection<string> _keys;

    private readonly byte[] _content;

    /// <summary>
    ///     Ctor.
    /// </summary>
    /// <param name="content">
    ///     Payload.
    /// </param>
    /// <param name="keys">
    ///     Keys.
    /// </param>
    public MapConnectionInfo(byte[] content, IReadOnlyCollection<string> keys)
    {
        // A null payload is rejected here rather than when the message is handled.
        _content = content.ThrowIfNull(nameof(content));

        // ToList copies the keys, so later changes to the caller's collection do not reach this
        // message.
        _keys = keys.ThrowIfNull(nameof(keys)).ToList();
    }

    /// <summary>
    ///     Keys.
    /// </summary>
    public IReadOnlyCollection<string> Keys => _keys;

    /// <summary>
    ///     Payload.
    /// </summary>
    public byte[] Content => _content;
}
