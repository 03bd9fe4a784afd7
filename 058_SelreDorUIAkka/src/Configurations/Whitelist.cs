/*
 * One configured pair of a prefix and a rename value.
 */
namespace SelreDor.UI.Akka.Configurations
{
    public sealed class Whitelist
    {
        public string Prefix { get; set; }
        public string Rename { get; set; }
    }
}
