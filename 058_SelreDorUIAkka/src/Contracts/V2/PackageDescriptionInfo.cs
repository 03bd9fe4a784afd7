/*
 * Dependencies key for V2 package descriptions, the same string as the operation-mode key.
 */
namespace SelreDor.UI.Akka.Contracts.V2
{
    internal readonly struct PackageDescriptionInfo
    {
        public struct Key
        {
            public const string Dependencies = "Dependencies";
        }
    }
}
