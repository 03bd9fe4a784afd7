namespace Ixdalin.BelraRo.Akka.Messages.Queries;

using Foundation.Collections.Generic;
using Foundation;

/// <summary>
///     Query to return connection info.
/// </summary>
public record MappedConnectionInfo
{
    /// <summary>
    /// Holds either the mapped values or the error, depending on which constructor ran.
    /// </summary>
    private readonly Result<IReadOnlyDictionary<string, object>, Exception> _info;

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="result">
    ///     Payload containing connection info.
    /// </param>
    public MappedConnectionInfo(IEnumerable<KeyValuePair<string, object>> result)
    {
        // Copies the pairs into a new dictionary, so the source sequence is read once. A duplicate
        // key throws here instead of producing an error result.
        var info = result.ThrowIfNull(nameof(result)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        _info = Result.Ok(new ReadOnlyDictionary<string, object>(info) as IReadOnlyDictionary<string, object>);
    }

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="error">
    ///     Error.
    /// </param>
    public MappedConnectionInfo(Exception error)
    {
        _info = Result.Error<IReadOnlyDictionary<string, object>>(error);
    }

    /// <summary>
    ///     Mapped connection info.
    /// </summary>
    public Result<IReadOnlyDictionary<string, object>, Exception> Info => _info;
}
