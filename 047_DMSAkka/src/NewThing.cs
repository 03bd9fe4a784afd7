/*
 * Builds the request body for creating a thing: a "type" attribute and a GatewayConnectivity
 * feature whose desired configuration carries a URL and a credentials name. The constructor
 * replaces the default Attributes and Features with these nested objects, and GetJObject turns the
 * whole object into a JObject. Attributes, Feature and FeatureProperties hold only extension data,
 * so their entries are written as ordinary JSON properties, and the plain dictionaries inside
 * become nested JSON objects. Unlike Thing, the body has no thingId, policyId or definition
 * fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DMS.Akka;

public sealed class NewThing
{
    /// <summary>
    /// Initializers run before the constructor body, which then overwrites this default, so a
    /// constructed NewThing never carries the empty instance.
    /// </summary>
    [JsonProperty("attributes")]
    public Attributes Attributes { get; set; } = new Attributes();
    [JsonProperty("features")]
    public Features Features { get; set; } = new Features();
    /// <summary>
    /// Stores the three arguments as given, without checks. With type "T", url "U" and username "N"
    /// the body becomes
    /// {"attributes":{"type":"T"},"features":{"GatewayConnectivity":{"desiredProperties":{"configuration":{"url":"U","authorization":{"credentials":{"name":"N"}}}}}}}.
    /// </summary>
    public NewThing(string type, string url, string username)
    {
        // A fresh dictionary holding only the "type" key, set to whatever string the caller
        // passed.
        Attributes = new Attributes
                     {
                         AdditionalProperties = new Dictionary<string, object>
                                                {
                                                    {"type", type}
                                                }
                     };

        // Each level below GatewayConnectivity is a new dictionary, so two NewThing instances
        // never share nested state. The keys spell the JSON path desiredProperties, configuration,
        // authorization, credentials, name.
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
    /// Serializes through a fresh JsonSerializer with NullValueHandling.Ignore, so a property of
    /// this object that has been set to null, such as Attributes, is left out rather than written
    /// as null.
    /// </summary>
    public JObject GetJObject()
    {
        // Each call serializes the current state anew, and edits to the returned JObject do not
        // write back into this object.
        return JObject.FromObject(this,
                                            new JsonSerializer
                                            {
                                                NullValueHandling = NullValueHandling.Ignore
                                            }
                                            );
    }
   
} 
