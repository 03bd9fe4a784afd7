/*
 * Reboot payload key: the C# name speaks of seconds, but the key on the wire is "time".
 */
namespace Ixdalin.Ditto.Akka.Features.Thing
{
    internal struct ThingKeys
    {
        public struct Reboot
        {
            public const string SecondsDelay = "time";
        }
    }
}
