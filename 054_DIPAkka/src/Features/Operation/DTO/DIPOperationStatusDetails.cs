/*
 * Bundles the operation mode, the model string and keyed system details into one record.
 */
using System.Collections.Generic;

namespace DIP.Akka.Features.Operation.DTO;

public record DIPOperationStatusDetails(
    string OperationMode,
    string DipModel,
    IReadOnlyDictionary<string, DIPOperationSystemDetails> OperationSystems);
