namespace Ixdalin.Foundation.Domain.Events;

/// <summary>
///     Generic interface for domain context events.
/// </summary>
/// <typeparam name="TTransactionId">
///     Type of the transaction id associated with the transaction.
/// </typeparam>
/// <typeparam name="TContext">
///     Type of the transaction context associated with the transaction.
/// </typeparam>
public interface ITransactionContextEvent<TTransactionId, out TContext> :
    ITransactionEvent<TTransactionId>
{
    /// <summary>
    /// Covariant, so an event with a derived context type can be used where a base context type is
    /// expected.
    /// </summary>
    TContext Context { get; }
}
