/*
 * Persists requester and subscriber maps as indented JSON strings in the Windows registry and
 * reads them back. Reads fetch the value, treat a missing key or blank value as failure, then
 * deserialize. Saves serialize and overwrite the whole value. Any exception, from registry access
 * or bad JSON, is swallowed and reported only as false, with a null output on reads.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using ServiceBus.Akka.Services.Contract;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace ServiceBus.Akka.WindowsPlatform.Services
{
    public class WindowsDataPersistence : IDataPersistence
    {
        /// <summary>
        /// Marks the method as Windows-only for the platform compatibility analyzer, since
        /// Microsoft.Win32.Registry exists only there.
        /// </summary>
        [SupportedOSPlatform("windows")]
            public bool TryGetRequesters(out IDictionary<Guid, string> requesters)
            {
                try
                {
                    // GetValue returns null when the key is absent and the empty-string default
                    // when only the value is absent; both become exceptions so they reach the
                    // catch and yield false.
                    var json = Registry.GetValue(WindowsRegistryKeys.RequestersRegistered.PATH, WindowsRegistryKeys.RequestersRegistered.KEY, string.Empty) ?? throw new NullReferenceException("Null Value");

                    if (string.IsNullOrWhiteSpace(json.ToString())) 
                    {
                        throw new NullReferenceException("Null or Whitespace");
                    }

                    // A stored JSON literal null deserializes to null, so this path can return
                    // true with a null dictionary.
                    requesters = JsonConvert.DeserializeObject<Dictionary<Guid, string>>(json.ToString());

                    return true;
                }
                catch
                {
                    // An out parameter must be assigned on every path, so failure hands back null
                    // alongside false.
                    requesters = null;
                    return false;
                }
            }

            [SupportedOSPlatform("windows")]
            public bool SaveRequesters(IDictionary<Guid, string> requesters)
            {
                try
                {
                    var json = JsonConvert.SerializeObject(requesters, Formatting.Indented);

                    // SetValue creates the key if needed and replaces any earlier value, so the
                    // saved map fully overwrites the previous one; a permission error under
                    // HKEY_LOCAL_MACHINE lands in the catch.
                    Registry.SetValue(WindowsRegistryKeys.RequestersRegistered.PATH, WindowsRegistryKeys.RequestersRegistered.KEY, json);

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            [SupportedOSPlatform("windows")]
            public bool TryGetSubscribers(out IDictionary<string, DateTime> subscribers)
            {
                try
                {
                    var json = Registry.GetValue(WindowsRegistryKeys.SubscribersRegistered.PATH, WindowsRegistryKeys.SubscribersRegistered.KEY, string.Empty) ?? throw new NullReferenceException("Null Value");

                    if (string.IsNullOrWhiteSpace(json.ToString()))
                    {
                        throw new NullReferenceException("Null or Whitespace");
                    }

                    // Newtonsoft parses its ISO 8601 date strings back into DateTime values.
                    subscribers = JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(json.ToString());

                    return true;
                }
                catch
                {
                    subscribers = null;
                    return false;
                }
            }

            [SupportedOSPlatform("windows")]
            public bool SaveSubscribers(IDictionary<string, DateTime> subscribers)
            {
                try
                {
                    var json = JsonConvert.SerializeObject(subscribers, Formatting.Indented);

                    // The same key path as requesters, written under a separate value name.
                    Registry.SetValue(WindowsRegistryKeys.SubscribersRegistered.PATH, WindowsRegistryKeys.SubscribersRegistered.KEY, json);

                    return true;
                }
                catch
                {
                    return false;
                }
            }
    }
}
