using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

/// <summary>
///     The validate install command message
/// </summary>
/// <seealso cref="MessageIdentifiable{Guid}" />
/// <seealso cref="IEquatable{T}" />
public record ValidateInstallCommand : MessageIdentifiable<Guid>, IEquatable<ValidateInstallCommand>
{
    /// <summary>
    /// The type of command to validate
    /// </summary>
    private readonly SelreDorCommand _command;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidateInstallCommand" /> class.
    /// </summary>
    /// <param name="correlationId">The correlation id.</param>
    /// <param name="command">The type of command to validate.</param>
    /// <exception cref="ArgumentNullException">
    ///     command
    ///     or
    ///     command
    /// </exception>
    public ValidateInstallCommand(Guid correlationId, SelreDorCommand command) : base(correlationId)
    {
        // A null command is rejected first, so the type check below can read its Command property.
        ArgumentNullException.ThrowIfNull(command, nameof(command));

        // Only install commands are accepted. Any other type throws here, so every created
        // instance carries an install command.
        if (!command.Command.Equals(SelreDorCommandType.install))
        {
            throw new ArgumentNullException(nameof(command));
        }

        _command = command;
    }

    /// <summary>
    /// Gets the type of command to validate
    /// </summary>
    /// <value>
    /// The type of command to validate
    /// </value>
    public SelreDorCommand Command => _command;
}
