/*
 * Bound from the "PackageDisplayInfo" section; ValidatePackageDisplayInfoOptions checks all three
 * properties when the options are resolved.
 */
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class PackageDisplayInfoOptions
    {
        public const string OPTIONS = "PackageDisplayInfo";

        public string Filename { get; set; }

        public string BaselinePath { get; set; }

        public Whitelist[] Whitelist { get; set; }
    }
}
