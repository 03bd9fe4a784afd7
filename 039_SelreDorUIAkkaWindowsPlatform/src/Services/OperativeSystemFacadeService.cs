/*
 * Exposes the operating-system name aliases supplied by the injected mapper, passing every read of
 * Names straight through to the mapper's OperativeSystem property.
 */
using SelreDor.UI.About.Services;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

internal sealed class OperativeSystemFacadeService : IOperativeSystemService
{
    private readonly IOperationSystemMapper _operationSystemMapper;

    public OperativeSystemFacadeService(IOperationSystemMapper operationSystemMapper)
    {
        _operationSystemMapper = operationSystemMapper;
    }

    public string[] Names => _operationSystemMapper.OperativeSystem;
}
