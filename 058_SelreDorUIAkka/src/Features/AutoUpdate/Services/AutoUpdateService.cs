/*
 * Gets the latest artifact versions by asking the AutoUpdater actor, but only after an internet
 * check passes. With no connection, the actor is never contacted and a FinishEvent flagged
 * internetConnectionRequired is returned. Sync and async methods follow the same path.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.Akka.Features.AutoUpdate.Actors;
using SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Services;

public sealed class AutoUpdateService : IAutoUpdateService
{
    private readonly IRequiredActor<AutoUpdater> _autoUpdater;
    private readonly IOperationSystemMapper _operationSystemMapper;

    public AutoUpdateService(IRequiredActor<AutoUpdater> AutoUpdater,
                             IOperationSystemMapper OperationSystemMapper)
    {
        _autoUpdater = AutoUpdater;
        _operationSystemMapper = OperationSystemMapper;
    }

    /// <summary>
    /// Blocks the calling thread twice, first until the actor reference resolves and then until the
    /// actor replies with a FinishEvent.
    /// </summary>
    public AutoUpdater.FinishEvent GetLatestVersions(string configuration)
        => _operationSystemMapper.VerifyInternetConnection()
        ? Futures.Ask<AutoUpdater.FinishEvent>(_autoUpdater.GetAsync().GetAwaiter().GetResult(), AutoUpdater.StartCommand.Create(configuration)).GetAwaiter().GetResult()
        : AutoUpdater.FinishEvent.Create(internetConnectionRequired: true);

    /// <summary>
    /// Awaits the connection check, the actor reference and the reply in that order.
    /// </summary>
    public async Task<AutoUpdater.FinishEvent> GetLatestVersionsAsync(string configuration)
        => await _operationSystemMapper.VerifyInternetConnectionAsync()
        ? await Futures.Ask<AutoUpdater.FinishEvent>(await _autoUpdater.GetAsync(), AutoUpdater.StartCommand.Create(configuration))
        : AutoUpdater.FinishEvent.Create(internetConnectionRequired: true);
}
