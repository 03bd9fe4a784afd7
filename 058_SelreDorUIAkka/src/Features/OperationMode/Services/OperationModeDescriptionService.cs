/*
 * Turns a JSON string into an operation mode description. It first reads only the schema number,
 * then deserializes the whole string with the V2 contract when that number is V2, or with the V1
 * contract otherwise.
 */
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Contracts.Interfaces;
using SelreDor.UI.Akka.Contracts.V1;
using SelreDor.UI.Akka.Contracts.V2;
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Services;

internal sealed class OperationModeDescriptionService : IOperationModeDescriptionService
{
    public SelreDor.UI.Akka.ValueObjects.OperationModeDescription? ParseOperationModeDescription(string content)
    {
        try
        {
            IOperationModeDescriptionAttributes? operationModeDescription;
            // This pass reads only the schema number. A missing number, or a null result from
            // literal null JSON, falls through to the V1 contract.
            var deserializeObject = Newtonsoft.Json.JsonConvert.DeserializeObject<DataSchemaNumberAttribute>(content);

            if (deserializeObject?.DataSchemaNumber == DataSchemaNumber.V2)
            {
                operationModeDescription = Newtonsoft.Json.JsonConvert.DeserializeObject<Contracts.V2.OperationModeDescriptionAttributes>(content);
            }
            else
            {
                operationModeDescription = Newtonsoft.Json.JsonConvert.DeserializeObject<Contracts.V1.OperationModeDescriptionAttributes>(content);
            }

            // Any failure while parsing or converting, including malformed JSON, is caught below
            // and returns null instead of throwing.
            return operationModeDescription?.ToOperationModeDescription();
        }
        catch (Exception)
        {
            return null;
        }
    }
}
