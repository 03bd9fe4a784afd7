using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Event message indicating that the operation mode description about the System Management installation has been mapped.
/// </summary>
internal record OperationModeDescriptionMapped
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OperationModeDescriptionMapped"/> class.
    /// </summary>
    /// <param name="correlationId">The correlationId for the request.</param>
    /// <param name="info">The formatted operation mode description.</param>
    public OperationModeDescriptionMapped(Guid correlationId, Result<OperationModeDescription, MapOperationModeDescriptionFailed> info)
    {
        // Guid is a value type and cannot be null; Guid.Empty is stored unchanged.
        CorrelationId = correlationId;
        // Both convenience constructors chain here, so Ok and Error outcomes are stored the same
        // way, with no null check on the result.
        Info = info;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OperationModeDescriptionMapped"/> class.
    /// </summary>
    /// <param name="correlationId">The correlationId for the request.</param>
    /// <param name="result">The result value indicating successful mapping.</param>
    public OperationModeDescriptionMapped(Guid correlationId, OperationModeDescription result)
        : this(correlationId, Result.Ok<OperationModeDescription, MapOperationModeDescriptionFailed>(result))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OperationModeDescriptionMapped"/> class.
    /// </summary>
    /// <param name="correlationId">The correlationId for the request.</param>
    /// <param name="error">Mapping error that occurred.</param>
    public OperationModeDescriptionMapped(Guid correlationId, MapOperationModeDescriptionFailed error)
        : this(correlationId, Result.Error<OperationModeDescription, MapOperationModeDescriptionFailed>(error))
    {
    }

    /// <summary>
    /// Gets the identifier correlating the request.
    /// </summary>
    public Guid CorrelationId { get; }

    /// <summary>
    /// Get the formatted operation mode description (or mapping error).
    /// </summary>
    public Result<OperationModeDescription, MapOperationModeDescriptionFailed> Info { get; }
}
