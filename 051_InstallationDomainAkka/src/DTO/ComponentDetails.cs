/*
 * Immutable record of a component's name, version, owner and optional type; the three-argument
 * constructor leaves Type null.
 */
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.DTO
{
    public record ComponentDetails(string Name, string Version, string Owner, string? Type) : IComponentDetails
    {
        public ComponentDetails(string Name, string Version, string Owner) : this(Name, Version, Owner, null) { }
    }
}
