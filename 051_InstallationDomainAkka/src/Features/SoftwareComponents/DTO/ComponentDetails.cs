/*
 * Immutable component description; the three-argument constructor sets Type to null for callers
 * that have no type.
 */
namespace InstallationDomain.Akka.Features.SoftwareComponents.DTO;

public record ComponentDetails(string Name, string Version, string Owner, string? Type)
{
    public ComponentDetails(string Name, string Version, string Owner) : this(Name, Version, Owner, null)
    {
    }
}
