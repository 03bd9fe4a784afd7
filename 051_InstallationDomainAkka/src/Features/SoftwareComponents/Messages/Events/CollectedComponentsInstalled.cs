using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

/// <summary>
/// Represents an event that is emitted after installed components have been collected
/// </summary>
public record CollectedComponentsInstalled : MappedEventResult<Guid, IReadOnlyDictionary<string, ComponentDetails>, Exception>
{
    /// <summary>
    /// Topic of the event.
    /// </summary>
    public static readonly string TOPIC = nameof(CollectedComponentsInstalled);

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation id of the collection.</param>
    /// <param name="outcome">The outcome of the collection.</param>
    public CollectedComponentsInstalled(Guid correlationId, Result<IReadOnlyDictionary<string, ComponentDetails>, Exception> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation id of the collection.</param>
    /// <param name="components">The installed components.</param>
    public CollectedComponentsInstalled(Guid correlationId, IReadOnlyDictionary<string, ComponentDetails> components) : this(correlationId, Result.Ok(components))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation id of the collection.</param>
    /// <param name="ex">The exception that occurred.</param>

    public CollectedComponentsInstalled(Guid correlationId, Exception ex) : this(correlationId, Result.Error<IReadOnlyDictionary<string, ComponentDetails>>(ex))
    {
    }
}
