/*
 * Immutable record holding a package's name and version, both set only through its constructor.
 */
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.ValueObject;

public record PackageItem : IPackageItem
{
    public PackageItem(string name, string version)
    {
        Name = name;
        Version = version;
    }

    public string Name { get; }

    public string Version { get; }
}
