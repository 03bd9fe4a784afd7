/*
 * Immutable record describing one operating system by name, version and build number, all kept as
 * unparsed strings.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record OperationSystemDetails : IOperationSystemDetails
{
    public OperationSystemDetails(string name, string version, string buildNumber)
    {
        Name = name;
        Version = version;
        BuildNumber = buildNumber;
    }

    public string Name { get; }

    public string Version { get; }

    public string BuildNumber { get; }
}
