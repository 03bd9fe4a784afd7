/*
 * Things search response: the matching items and the accompanying cursor string.
 */
using Newtonsoft.Json;

namespace DMS.Akka;

public sealed class SearchResultThings
{
    [JsonProperty("items")]
    public IEnumerable<Thing> Items {get; set; }
    [JsonProperty("cursor")]
    public string Cursor {get; set; }
} 
