using System;
using Ixdalin.Foundation;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

/// <summary>
/// Represents an event that is emitted when a component has been mapped.
/// </summary>
public record MappedComponentInfo : MappedEventResult<Guid, ComponentElement, Exception>
{
    /// <summary>
    /// Topic of the event.
    /// </summary>
    public static readonly string TOPIC = nameof(MappedComponentInfo);

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    private readonly string componentName;

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentInfo"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id.</param>
    /// <param name="componentName">Component name.</param>
    /// <param name="outcome">Outcome.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MappedComponentInfo(Guid correlationId, string componentName, Result<ComponentElement, Exception> outcome)
        : base(correlationId, outcome)
    {
        // The base constructor receives the outcome before this name check runs.
        ArgumentNullException.ThrowIfNull(componentName);
        // Empty or whitespace-only names throw ArgumentNullException, the same type as a null
        // name.
        if (string.IsNullOrWhiteSpace(componentName)) throw new ArgumentNullException(nameof(componentName));
        // Record equality includes this private field, so events that differ only in name compare
        // unequal.
        this.componentName = componentName;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentInfo"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id.</param>
    /// <param name="componentName">Component name.</param>
    /// <param name="details">Details of the component.</param>
    public MappedComponentInfo(Guid correlationId, string componentName, ComponentElement details) : this(correlationId, componentName, Result.Ok(details))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentInfo"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id.</param>
    /// <param name="componentName">Component name.</param>
    /// <param name="ex">Exception.</param>
    public MappedComponentInfo(Guid correlationId, string componentName, Exception ex) : this(correlationId, componentName, Result.Error<ComponentElement>(ex))
    {
    }

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    public string ComponentName => componentName;
}
