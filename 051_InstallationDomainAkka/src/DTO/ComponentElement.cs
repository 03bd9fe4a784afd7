/*
 * Immutable pair of a software component's name and version, compared by value.
 */
namespace InstallationDomain.Akka.DTO;

public record ComponentElement(
    string Name,
    string Version) : Interface.IComponentElement;
