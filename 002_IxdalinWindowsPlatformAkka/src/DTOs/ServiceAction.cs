/*
 * Describes a request to start, stop or restart a named service, tagged with a correlation id and
 * a timeout. The short constructor supplies a fresh Guid and a 60-second timeout. An implicit
 * conversion turns a ProcessServiceAction command into this record, copying its id, name and
 * timeout and mapping its action enum member by member.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTOs
{
    using System;
    using Ixdalin.WindowsPlatform.Akka.Messages.Commands;

    public sealed record ServiceAction(Guid CorrelationId, string ServiceName, ServiceAction.ActionService Action, TimeSpan Timeout)
    {
        public enum ActionService
        {
            Start = 0,
            Stop = 1,
            Restart = 2,
        }

        public ServiceAction(string serviceName, ActionService action) : this(Guid.NewGuid(), serviceName, action, TimeSpan.FromSeconds(60))
        {
        }

        public static implicit operator ServiceAction(ProcessServiceAction processServiceAction)
        {
            var correlationId = processServiceAction.CorrelationId;
            var serviceName = processServiceAction.ServiceName;
            // Maps by member name rather than by numeric value, so the two enums may be numbered
            // differently. Any action other than Start, Stop or Restart throws
            // ArgumentOutOfRangeException.
            var action = processServiceAction.Action switch
            {
                ProcessServiceAction.ProcessActionService.Start => ActionService.Start,
                ProcessServiceAction.ProcessActionService.Stop => ActionService.Stop,
                ProcessServiceAction.ProcessActionService.Restart => ActionService.Restart,
                _ => throw new ArgumentOutOfRangeException(nameof(processServiceAction))
            };
            return new ServiceAction(correlationId, serviceName, action, processServiceAction.Timeout);
        }
    }

}
