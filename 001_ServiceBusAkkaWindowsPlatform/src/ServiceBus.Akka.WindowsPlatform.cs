/*
 * Registry locations for the persisted requester and subscriber lists, as a full key path under
 * HKEY_LOCAL_MACHINE plus a value name. Both lists share the same key and differ only by value
 * name.
 */
namespace ServiceBus.Akka.WindowsPlatform
{
    struct WindowsRegistryKeys
    {
        public struct RequestersRegistered
        {
            public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Example Security Systems Ltd\System Management Service";
            public const string KEY = "RequestersRegistered";
        }

        public struct SubscribersRegistered
        {
            public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Example Security Systems Ltd\System Management Service";
            public const string KEY = "SubscribersRegistered";
        }
    }    
}
