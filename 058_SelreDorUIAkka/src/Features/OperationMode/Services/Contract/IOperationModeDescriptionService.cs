/*
 * Internal contract that parses raw text content into an OperationModeDescription value object.
 */
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Services.Contract
{
    internal interface IOperationModeDescriptionService
    {
        OperationModeDescription ParseOperationModeDescription(string content);
    }
}
