/*
 * Read-only contracts for components: every element has a name and a version, and details add an
 * owner and a type.
 */
namespace InstallationDomain.Akka.DTO.Interface
{
    public interface IComponentDetails : IComponentElement
    {
        string Owner { get; }

        string Type { get; }
    }

    public interface IComponentElement
    {
        string Name { get; }

        string Version { get; }
    }
}
