/*
 * Immutable record describing a package by name, version, publisher and type, all strings assigned
 * once in the constructor with no validation.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.DTO;

public record PackageDetails : IPackageDetails
{
    public PackageDetails(string name, string version, string publisher, string type)
    {
        Name      = name;
        Version   = version;
        Publisher = publisher;
        Type      = type;
    }

    public string Name { get; }

    public string Version { get; }

    public string Publisher { get; }

    public string Type { get; }
}
