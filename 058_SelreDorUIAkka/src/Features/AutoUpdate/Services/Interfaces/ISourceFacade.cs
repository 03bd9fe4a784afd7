/*
 * Two-step access to an artifact source. GetArtifactsStructureAsync reads the index entries for
 * one named source option. GetArtifactsDescriptionAsync then reads one entry's description and
 * returns it as a string paired with an IArtifact. Both methods accept an optional cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces
{
    /// <summary>
    /// SourceFacade interface.
    /// </summary>
    public interface ISourceFacade
    {
        Task<IEnumerable<SourceArtifactIndex>> GetArtifactsStructureAsync(KeyValuePair<string, AutoUpdateOptions.ArtifactSource> autoUpdateOption, CancellationToken cancellationToken = default);
        Task<(string, IArtifact)> GetArtifactsDescriptionAsync(SourceArtifactIndex sourceArtifactIndex, CancellationToken cancellationToken = default);
    }
}
