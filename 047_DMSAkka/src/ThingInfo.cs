/*
 * Groups string key constants, mostly camelCase property names, under ThingInfo.Key; neither
 * struct holds instance data.
 */
using Newtonsoft.Json;

namespace DMS.Akka;
public readonly struct ThingInfo
{
    /// <summary>
    /// Constants are compile-time values, so callers use them as ThingInfo.Key.ThingId without
    /// creating an instance.
    /// </summary>
    public readonly struct Key
    {
        public const string ThingId = "thingId";
        public const string PolicyId = "policyId";
        public const string Attributes = "attributes";
        public const string Definition = "definition";
        public const string Features = "features";
        public const string Properties = "properties";
        public const string AdditionalProperties = "additionalProperties";
        public const string Type = "type";
        /// <summary>
        /// Unlike the other keys this value starts with an uppercase letter, so lookups using it
        /// must match that casing.
        /// </summary>
        public const string GatewayConnectivity = "GatewayConnectivity";
        public const string DesiredProperties = "desiredProperties";
        public const string Configuration = "configuration";
        public const string Url = "url";
        public const string Authorization = "authorization";
        public const string Credentials = "credentials";
        public const string Name = "name";
        public const string Items = "items";
        public const string Cursor = "cursor";
    }
}
