namespace Ixdalin.Ditto.Akka.DTO.Interface;

/// <summary>
/// The values read from a SoftwareUpdatable operation message of the cloud.
/// </summary>
public interface ISoftwareUpdatableOperationResult : IDittoSpecification
{
    string CorrelactionId { get; }

    string Name { get; }

    string Version { get; }

    string Timeout { get; }

    string Url { get; }
}

/// <summary>
/// The twin path a Ditto message addresses.
/// </summary>
public interface IDittoSpecification
{
    string Path { get; }
}
