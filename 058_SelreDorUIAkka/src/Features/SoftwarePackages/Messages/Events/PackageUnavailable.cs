/*
 * Event naming a package that could not be made available, with its full path; the string
 * constructor builds the PackageItem from name and version.
 */
using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events
{
    public sealed record PackageUnavailable
    {
        public PackageUnavailable(PackageItem package, string fullPath)
        {
            Package = package;
            FullPath = fullPath;
        }
        public PackageUnavailable(string packageName, string packageVersion, string fullPath)
            : this(new PackageItem(packageName, packageVersion), fullPath)
        { }

        public PackageItem Package { get; }
        public string FullPath { get; }
    }
}
