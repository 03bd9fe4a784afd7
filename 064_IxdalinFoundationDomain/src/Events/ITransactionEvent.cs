namespace Ixdalin.Foundation.Domain.Events;

/// <summary>
///     Generic interface for transaction events.
/// </summary>
/// <typeparam name="TTransactionId">
///     Type of the transaction id associated with the transaction.
/// </typeparam>
public interface ITransactionEvent<TTransactionId>
{
    /// <summary>
    /// Identifies the transaction that the event belongs to.
    /// </summary>
    TTransactionId TransactionId { get; }
}
