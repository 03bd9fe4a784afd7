using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Messages.Queries;

/// <summary>
///     Query for map provisioning info.
/// </summary>
public record MapProvisioningInfo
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
    public MapProvisioningInfo(byte[] content, IReadOnlyCollection<string> keys)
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
