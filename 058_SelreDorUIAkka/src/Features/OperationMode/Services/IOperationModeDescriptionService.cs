/*
 * Parses raw string content into an OperationModeDescription value object.
 */
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Services;

public interface IOperationModeDescriptionService
{
    OperationModeDescription ParseOperationModeDescription(string content);
}
