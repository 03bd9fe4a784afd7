namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;

/// <summary>
/// Gets a collection of available operation modes.
/// </summary>
/// <param name="RequesterId">The identifier of the requester (for correlation; optional).</param>
public sealed record CollectAvailableOperationModes(Guid RequesterId)
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CollectAvailableOperationModes"/> class.
    /// </summary>
    public CollectAvailableOperationModes()
        : this(Guid.NewGuid())
    {
    }
}
