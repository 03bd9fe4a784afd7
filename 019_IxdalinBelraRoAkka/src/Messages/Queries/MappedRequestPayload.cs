namespace Ixdalin.BelraRo.Akka.Messages.Queries;

using Foundation;

/// <summary>
///     Query to return request payload.
/// </summary>
public record MappedRequestPayload
{
    /// <summary>
    /// Holds either the request bytes or the error, depending on which constructor ran.
    /// </summary>
    private readonly Result<byte[], Exception> _info;

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="result">
    ///     Payload containing provisioning request info.
    /// </param>
    public MappedRequestPayload(byte[] result)
    {
        // The array is not null-checked before wrapping.
        _info = Result.Ok(result);
    }

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="error">
    ///     Error.
    /// </param>
    public MappedRequestPayload(Exception error)
    {
        _info = Result.Error<byte[]>(error);
    }

    /// <summary>
    ///     Payload result.
    /// </summary>
    public Result<byte[], Exception> Info => _info;
}
