using System;
using Ixdalin.Foundation;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

/// <summary>
/// Represents an event that is emitted after a component has been collected
/// </summary>
public record CollectedComponentInfo : MappedEventResult<Guid, ComponentElement, Exception>
{
    /// <summary>
    /// Topic of the event.
    /// </summary>
    public static readonly string TOPIC = nameof(CollectedComponentInfo);

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    private readonly string componentName;

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectedComponentInfo"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation identifier.</param>
    /// <param name="componentName">The name of the component.</param>
    /// <param name="outcome">The outcome of the collection.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public CollectedComponentInfo(Guid correlationId, string componentName, Result<ComponentElement, Exception> outcome)
        : base(correlationId, outcome)
    {
        // The base constructor has already run with the outcome before the name is checked.
        ArgumentNullException.ThrowIfNull(componentName);
        // Empty or whitespace-only names also throw ArgumentNullException rather than
        // ArgumentException, so callers see one exception type for every invalid name.
        if (string.IsNullOrWhiteSpace(componentName)) throw new ArgumentNullException(nameof(componentName));
        // The name lives in a private field, but record equality still compares it. Two events
        // that differ only by name are not equal, and with-expressions carry it over.
        this.componentName = componentName;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CollectedComponentInfo"/> class for a successful collection.
    /// </summary>
    /// <param name="correlationId">The correlation id of the event.</param>
    /// <param name="componentName">The name of the component.</param>
    /// <param name="details">The details of the component.</param>
    public CollectedComponentInfo(Guid correlationId, string componentName, ComponentElement details) : this(correlationId, componentName, Result.Ok(details))
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CollectedComponentInfo"/> class for a failed collection.
    /// </summary>
    /// <param name="correlationId">The correlation id of the event.</param>
    /// <param name="componentName">The name of the component.</param>
    /// <param name="ex">The exception that occurred.</param>
    public CollectedComponentInfo(Guid correlationId, string componentName, Exception ex) : this(correlationId, componentName, Result.Error<ComponentElement>(ex))
    {
    }

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    public string ComponentName => componentName;
}
