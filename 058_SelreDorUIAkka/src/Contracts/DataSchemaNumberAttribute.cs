/*
 * Holds a DataSchemaNumber value read from the JSON property of that name.
 */
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.Contracts;

public class DataSchemaNumberAttribute
{
    [JsonProperty("DataSchemaNumber")]
    public DataSchemaNumber DataSchemaNumber { get; set; }
}
