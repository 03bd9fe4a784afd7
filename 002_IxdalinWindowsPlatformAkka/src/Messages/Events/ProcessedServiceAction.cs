/*
 * Event reporting a service action: ServiceDetails when it succeeds, error text when it fails.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

using System;

using Ixdalin.WindowsPlatform.Akka.DTOs;
using Contract;

public record ProcessedServiceAction : ProcessedEvent
{
    public ServiceDetails Details { get; private set; }

    public ProcessedServiceAction(Guid correlationId, Guid executionId, ServiceDetails details) : base(correlationId, executionId)
    {
        Details = details;
    }

    /// <summary>
    /// Details is never assigned on this path, so only ErrorOutput carries the result.
    /// </summary>
    public ProcessedServiceAction(Guid correlationId, Guid executionId, string errorOutput) : base(correlationId, executionId, errorOutput)
    {
    }
}
