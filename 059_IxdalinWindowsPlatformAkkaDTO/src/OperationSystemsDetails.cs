/*
 * Immutable record mapping string keys to operating system details, copied into a new dictionary
 * at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record OperationSystemsDetails : IOperationSystemsDetails
{
    private readonly IReadOnlyDictionary<string, IOperationSystemDetails> _operationSystems;

    /// <summary>
    /// ToDictionary compares keys case-sensitively and throws on a duplicate or null key. Because
    /// the entries are copied, later changes to the source sequence do not show through the
    /// OperationSystems property.
    /// </summary>
    public OperationSystemsDetails(IEnumerable<KeyValuePair<string, IOperationSystemDetails>> operationSystems) => _operationSystems = new ReadOnlyDictionary<string, IOperationSystemDetails>(operationSystems.ThrowIfNull(nameof(operationSystems)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

    public IReadOnlyDictionary<string, IOperationSystemDetails> OperationSystems => _operationSystems;
}
