namespace Ixdalin.Foundation;

/// <summary>
/// A result that holds either an ok value or an error value. The default value is neither:
/// <see cref="IsInitialized"/> tells it apart, e.g. after FirstOrDefault found nothing.
/// </summary>
[Serializable]
public readonly struct Result<TOk, TError> : IResult<TOk, TError>, IEquatable<Result<TOk, TError>>
{
    private readonly bool _initialized;
    private readonly bool _isOk;
    private readonly TOk _ok;
    private readonly TError _error;

    internal Result(bool isOk, TOk ok, TError error)
    {
        _initialized = true;
        _isOk = isOk;
        _ok = ok;
        _error = error;
    }

    public bool IsInitialized => _initialized;

    public bool IsOk => _isOk;

    public bool IsError => !_isOk;

    /// <summary>
    /// The ok value; default on an error result.
    /// </summary>
    public TOk Ok => _ok;

    /// <summary>
    /// The error value; default on an ok result.
    /// </summary>
    public TError Error => _error;

    public bool Equals(Result<TOk, TError> other)
        => _initialized == other._initialized
           && _isOk == other._isOk
           && EqualityComparer<TOk>.Default.Equals(_ok, other._ok)
           && EqualityComparer<TError>.Default.Equals(_error, other._error);

    public override bool Equals(object? obj) => obj is Result<TOk, TError> other && Equals(other);

    public override int GetHashCode() => System.HashCode.Combine(_initialized, _isOk, _ok, _error);

    public override string ToString() => _isOk ? $"Ok: {_ok}" : $"Error: {_error}";

    public static bool operator ==(Result<TOk, TError> left, Result<TOk, TError> right) => left.Equals(right);

    public static bool operator !=(Result<TOk, TError> left, Result<TOk, TError> right) => !left.Equals(right);
}

/// <summary>
/// Factory methods of <see cref="Result{TOk, TError}"/>; the one-type forms carry an <see cref="Exception"/>.
/// </summary>
public static class Result
{
    public static Result<TOk, TError> Ok<TOk, TError>(TOk ok) => new(true, ok, default!);

    public static Result<TOk, TError> Error<TOk, TError>(TError error) => new(false, default!, error);

    public static Result<T, Exception> Ok<T>(T ok) => new(true, ok, default!);

    public static Result<T, Exception> Error<T>(Exception error) => new(false, default!, error);
}
