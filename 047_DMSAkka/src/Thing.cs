/*
 * Represents a thing as found in search results: identifiers and definition as plain fields, plus
 * attributes and features kept as free-form JSON. The constructor fills the attributes with a
 * "type" entry and adds a GatewayConnectivity feature holding a desired configuration with a URL
 * and a credentials name, the same nested shape NewThing builds. DMSMapService reads the "type"
 * attribute to tell the DMS thing and cameras apart. GetJObject serializes the whole object and
 * drops null fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DMS.Akka;

public sealed class Thing
{
    /// <summary>
    /// ThingId, PolicyId and Definition are left null by the constructor, and GetJObject omits each
    /// one until it is set.
    /// </summary>
    [JsonProperty("thingId")]
    public string ThingId { get; set; }
    [JsonProperty("policyId")]
    public string PolicyId { get; set; }
    [JsonProperty("definition")]
    public string Definition { get; set; }
    /// <summary>
    /// The constructor body runs after these initializers and replaces both. DMSMapService reads
    /// Attributes.AdditionalProperties directly, so setting Attributes to null makes its checks
    /// throw NullReferenceException.
    /// </summary>
    [JsonProperty("attributes")]
    public Attributes Attributes { get; set; } = new Attributes();
    [JsonProperty("features")]
    public Features Features { get; set; } = new Features();
    /// <summary>
    /// As the only constructor, it is also the one Json.NET uses to create a Thing when
    /// deserializing. Json.NET binds the parameters to JSON properties with the same names and
    /// passes null for any it does not find, then applies the rest of the JSON.
    /// </summary>
    public Thing(string type, string url, string username)
    {
        // Single "type" entry; DMSMapService compares its text with DMSType and CameraType, so
        // this value decides how the thing is classified.
        Attributes = new Attributes
                     {
                         AdditionalProperties = new Dictionary<string, object>
                                                {
                                                    {"type", type}
                                                }
                     };

        // With url "U" and username "N" this serializes as
        // {"GatewayConnectivity":{"desiredProperties":{"configuration":{"url":"U","authorization":{"credentials":{"name":"N"}}}}}}.
        // Every level is a new dictionary, so instances share no nested state.
        Features = new Features
                   {
                       {
                           "GatewayConnectivity", new Feature()
                                                  {
                                                      AdditionalProperties = new Dictionary<string, object>()
                                                                             {
                                                                                 {
                                                                                     "desiredProperties", new FeatureProperties()
                                                                                                          {
                                                                                                              AdditionalProperties = new Dictionary<string, object>()
                                                                                                                                     {
                                                                                                                                         {
                                                                                                                                             "configuration", new Dictionary<string, object>
                                                                                                                                                              {
                                                                                                                                                                  {"url", url},
                                                                                                                                                                  {
                                                                                                                                                                      "authorization", new Dictionary<string, object>()
                                                                                                                                                                                       {
                                                                                                                                                                                           {
                                                                                                                                                                                               "credentials", new Dictionary<string, object>
                                                                                                                                                                                                              {
                                                                                                                                                                                                                  {"name", username}
                                                                                                                                                                                                              }
                                                                                                                                                                                           }

                                                                                                                                                                                       }
                                                                                                                                                                  }
                                                                                                                              }
                                                                                                         }

                                                                                     }
                                                                             }
                                                  }
                       }
                       }
                       }
                   };
    }

    /// <summary>
    /// Uses NullValueHandling.Ignore, so while ThingId, PolicyId and Definition are unset the JSON
    /// holds only attributes and features. Extension data appears as ordinary properties inside
    /// "attributes" and inside each feature.
    /// </summary>
    public JObject GetJObject()
    {
        return JObject.FromObject(this,
                                            new JsonSerializer
                                            {
                                                NullValueHandling = NullValueHandling.Ignore
                                            }
                                            );
    }
}
