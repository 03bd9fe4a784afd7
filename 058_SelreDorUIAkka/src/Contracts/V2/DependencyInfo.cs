/*
 * Key strings for a V2 dependency's minimum and maximum version bounds.
 */
namespace SelreDor.UI.Akka.Contracts.V2
{
    internal struct DependencyInfo
    {
        public struct Key
        {
            public const string MINIMUMVERSION = "MinimumVersion";
            public const string MAXIMUMVERSION = "MaximumVersion";
        }
    }
}
