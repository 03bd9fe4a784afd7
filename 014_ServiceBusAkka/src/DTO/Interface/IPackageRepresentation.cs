/*
 * Read-only package identity: name, version and owner.
 */
namespace ServiceBus.Akka.DTO.Interface
{
    public interface IPackageRepresentation
    {
        string Name { get; }

        string Version { get; }

        string Owner { get; }
    }
}
