using InstallationDomain.Akka.Features.Installation;

namespace InstallationDomain.Akka.DTO.Interface;

/// <summary>
/// The operation kept while a component is installed (DTO.OperationDetails); written from its callers.
/// </summary>
public interface IOperationDetails
{
    Guid RequestorId { get; }

    string CorrelationId { get; }

    SelreDorCommandType Command { get; }

    ComponentElement Component { get; }
}
