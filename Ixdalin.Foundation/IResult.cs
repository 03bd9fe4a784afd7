/*
 * Read-only result shapes: an error flag with its error, plus an ok value.
 */
namespace Ixdalin.Foundation;

public interface IBooleanResult<out TError>
{
    bool IsError { get; }

    TError Error { get; }
}

public interface IResult<out TOk, out TError> : IBooleanResult<TError>
{
    TOk Ok { get; }
}
