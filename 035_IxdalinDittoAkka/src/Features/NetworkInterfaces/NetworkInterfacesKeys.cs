/*
 * JSON keys for the NetworkInterfaces feature: the interfaces list and the fields of each
 * interface.
 */
namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces
{
    internal struct NetworkInterfacesKeys
    {
        public const string NetworkInterfacesKey = "interfaces";

        public struct NetworkInterface
        {
            /// <summary>
            /// Keys are matched literally, so the casing of "iPv6" and "iPv4" must be exactly as
            /// written.
            /// </summary>
            public const string IPv6 = "iPv6";
            public const string IPv4 = "iPv4";
            public const string MAC = "mac";
            public const string Name = "name";
            public const string Description = "description";
        }
    }
}
