namespace SharedDomain.Services;

using System.Collections.Generic;
using SharedDomain.Messages.Commands;

/// <summary>
/// The command provider that ScoopMapService implements and the Commander registers: SharedDomain's generic
/// ICommandProviderService for string commands, arguments and components (it belongs beside that interface in 046).
/// </summary>
public interface ICommandProviderService : ICommandProviderService<string, string, string, IEnumerable<ComponentCommand>?>
{
}
