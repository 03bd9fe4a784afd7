/*
 * Read-only package description: name, version, publisher and type, all strings.
 */
namespace Ixdalin.BelraRo.Akka.DTO.Interface
{
    public interface IPackageDetails
    {
        string Name { get; }

        string Version { get; }

        string Publisher { get; }

        string Type { get; }
    }
}
