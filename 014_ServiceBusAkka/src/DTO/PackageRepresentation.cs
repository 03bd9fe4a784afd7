/*
 * Immutable package record with name, version and optional owner; the shorter constructors set
 * whatever they omit to null.
 */
using ServiceBus.Akka.DTO.Interface;

namespace ServiceBus.Akka.DTO;

public record PackageRepresentation(string? Name, string? Version, string? Owner) : IPackageRepresentation
{
    public PackageRepresentation(string? name, string? version) : this(name, version, null)
    {
           
    }

    public PackageRepresentation() : this(null, null, null)
    {
            
    }
}
