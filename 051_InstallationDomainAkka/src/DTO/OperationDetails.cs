/*
 * Immutable record that ties a command and its target component to the requester and the
 * correlation id.
 */
using InstallationDomain.Akka.Features.Installation;

namespace InstallationDomain.Akka.DTO;

public record OperationDetails(
    Guid RequestorId,
    string CorrelationId,
    SelreDorCommandType Command,
    ComponentElement Component) : Interface.IOperationDetails;
