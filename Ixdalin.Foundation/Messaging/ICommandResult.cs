/*
 * A result, either ok or error, that also carries an id.
 */
namespace Ixdalin.Foundation.Messaging;

public interface ICommandResult<out TId, out TOk, out TError> : IResult<TOk, TError>
{
    TId Id { get; }
}
