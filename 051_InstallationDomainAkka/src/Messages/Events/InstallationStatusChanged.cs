/*
 * Reports an installation status change for a component module, tagged with a correlation id and
 * the requester's Guid.
 */
using InstallationDomain.Akka.ValueObjects;

namespace InstallationDomain.Akka.Messages.Events
{
    /// <summary>
    /// As a record, instances compare equal when all four property values are equal.
    /// </summary>
    public record InstallationStatusChanged
    {
        public InstallationStatusChanged(string correlationId, Guid requesterId, InstallationStatus status, ComponentModule componentModule)
        {
            CorrelationId = correlationId;
            RequesterId = requesterId;
            Status = status;
            ComponentModule = componentModule;
        }

        public string CorrelationId { get; }
        public Guid RequesterId { get; }
        public InstallationStatus Status { get; }
        public ComponentModule ComponentModule { get; }
    }
}
