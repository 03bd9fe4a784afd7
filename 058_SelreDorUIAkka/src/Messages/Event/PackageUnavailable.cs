/*
 * Event record pairing a package with a full path; both are fixed at construction.
 */
namespace SelreDor.UI.Akka.Messages.Event;

using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

public record PackageUnavailable
{
    public PackageUnavailable(IPackageItem package, string fullPath)
    {
        Package = package;
        FullPath = fullPath;
    }

    /// <summary>
    /// Wraps name and version in a new PackageItem first, then passes it to the main constructor.
    /// </summary>
    public PackageUnavailable(string packageName, string packageVersion, string fullPath)
        : this(new PackageItem(packageName, packageVersion), fullPath)
    {
    }

    public IPackageItem Package { get; }

    public string FullPath { get; }
}
