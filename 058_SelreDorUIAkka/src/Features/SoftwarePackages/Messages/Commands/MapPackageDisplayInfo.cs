using JetBrains.Annotations;
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;

/// <summary>
/// Command for requesting package display information from the remote portal.
/// </summary>
/// <param name="CorrelationId">For tracking the request.</param>
/// <param name="Content">JSON encoded content of the GraphQL call.</param>
[UsedImplicitly]
public record MapPackageDisplayInfo(Guid CorrelationId, string Content) : MessageIdentifiable<Guid>(CorrelationId) {
    /// <summary>
    /// Command for requesting package display information from the remote portal.
    /// </summary>
    /// <param name="content">JSON encoded content of the GraphQL call.</param>
    public MapPackageDisplayInfo(string content) : this(Guid.NewGuid(), content) { }
}
