/*
 * Sends artifact queries to an ISource found as a keyed service under a source name. The structure
 * query uses the option's dictionary key as that name. The description query uses the index's
 * Source and passes its Group and AbsolutePath. The lookup happens anew on each call.
 */
using Microsoft.Extensions.DependencyInjection;
using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.Repositories.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Services;

public class SourceFacade : ISourceFacade
{
    private readonly IServiceProvider _serviceProvider;

    public SourceFacade(IServiceProvider serviceProvider) => _serviceProvider = serviceProvider;

    public async Task<IEnumerable<SourceArtifactIndex>> GetArtifactsStructureAsync(KeyValuePair<string, ArtifactSource> autoUpdateOption, CancellationToken cancellationToken = default)
        => await GetSourceRepository(autoUpdateOption.Key).GetArtifactsStructureAsync(autoUpdateOption, cancellationToken);

    public Task<(string, IArtifact)> GetArtifactsDescriptionAsync(SourceArtifactIndex sourceArtifactIndex, CancellationToken cancellationToken = default)
        => GetSourceRepository(sourceArtifactIndex.Source).GetArtifactsDescriptionAsync(sourceArtifactIndex.Group, sourceArtifactIndex.AbsolutePath, cancellationToken);

    /// <summary>
    /// GetRequiredKeyedService throws InvalidOperationException when no ISource is registered under
    /// the name.
    /// </summary>
    private ISource GetSourceRepository(string name)
        => _serviceProvider.GetRequiredKeyedService<ISource>(name);
}
