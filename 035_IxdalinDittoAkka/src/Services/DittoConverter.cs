/*
 * Wraps a value in a Ditto message envelope with a topic, a path and headers that have
 * response-required set to false, and returns it as JSON text. The two overloads differ only in
 * the value type. A null value becomes an empty object or an empty string.
 */
using Newtonsoft.Json.Linq;

using Ixdalin.Ditto.Akka.Payloads;
using Ixdalin.Ditto.Akka.Services.Contract;


namespace Ixdalin.Ditto.Akka.Services;

public class DittoConverter : IDittoConverter
{
    public string ConvertToDittoPayload(string? thingId, DittoCommand command, string? path, JObject value)
    {
        var payload = new DittoPayload<JObject>
        {
            Topic = GetTopic(thingId, command),
            Path = GetPath(path),
            Value = value ?? new JObject()
        };
        
        return payload.ToJObject().ToString();
    }

    public string ConvertToDittoPayload(string? thingId, DittoCommand command, string? path, string value)
    {
        var payload = new DittoPayload<string>
        {
            Topic = GetTopic(thingId, command),
            Path = GetPath(path),
            Value = value ?? string.Empty
        };

        return payload.ToJObject().ToString();
    }

    private static string? GetTopic(string? thingId, DittoCommand? command)
    {
        if (command is null)
        {
            //This should never happen, DittoCommand is enumeration and is defined only from this service, but the compiler osens this
            return string.Empty;
        }

        // Colons in the thing id become slashes: "ns:dev1" with MODIFY gives
        // "ns/dev1/things/twin/commands/modify", while a null id gives
        // "/things/twin/commands/modify".
        return thingId is null
            ? command!.Topic?.Replace("{ThingID}", string.Empty)
            : command!.Topic?.Replace("{ThingID}", thingId.Replace(":", "/"));
    }

    private static string GetPath(string? path)
    {
        // A null path is sent as an empty string, so the path field is never JSON null.
        return path ?? string.Empty;
    }
}
