using System;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

using InstallationDomain.Akka.Messages.Contract;

/// <summary>
/// Represents the validation result for an <see cref="SelreDorCommand"/>.
/// </summary>
/// <param name="CorrelationId">The <see cref="CorrelationId"/> which identifies the validation run.</param>
/// <param name="ComponentName">The component-name which should be validated.</param>
/// <param name="Command">The command which was validated.</param>
/// <param name="Status">The validation result.</param>
public record InstallCommandValidated : 
    MessageComponentIdentifiable<Guid>
{
    private readonly SelreDorCommand command;
    private readonly SelreDorCommandStatus status;

    /// <summary>
    /// The component name goes to the base unchecked here. Only command and status are guarded.
    /// </summary>
    public InstallCommandValidated(Guid correlationId, string componentName, SelreDorCommand command, SelreDorCommandStatus status) : base(correlationId, componentName)
    {
        // Status is checked before command, so if both are null the exception names status.
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(command);
        this.command = command;
        this.status = status;
    }

    public SelreDorCommand Command => command;

    public SelreDorCommandStatus Status => status;
}  
