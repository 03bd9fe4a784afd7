/*
 * Reports internet reachability by handing the check to the injected operating-system mapper's
 * asynchronous probe. Each read of IsConnectedAsync starts a new probe and returns its task.
 */
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

internal sealed class InternetConnectionFacadeService : IInternetConnectionService
{
    private readonly IOperationSystemMapper _operationSystemMapper;

    public InternetConnectionFacadeService(IOperationSystemMapper operationSystemMapper)
    {
        _operationSystemMapper = operationSystemMapper;
    }

    public Task<bool> IsConnectedAsync => _operationSystemMapper.VerifyInternetConnectionAsync();
}
