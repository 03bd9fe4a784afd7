using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

/// <summary>
///     The validate install commands message
/// </summary>
/// <seealso cref="MessageIdentifiable{Guid}" />
/// <seealso cref="IEquatable{T}" />
public record ValidateInstallCommands : MessageIdentifiable<Guid>, IEquatable<ValidateInstallCommands>
{
    private readonly IEnumerable<SelreDorCommand> _installCommands;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidateInstallCommands" /> class.
    /// </summary>
    /// <param name="correlationId">The correlation id.</param>
    /// <param name="installCommands">The install commands to validate.</param>
    /// <exception cref="ArgumentNullException">
    ///     installCommands
    /// </exception>
    public ValidateInstallCommands(Guid correlationId, IEnumerable<SelreDorCommand> installCommands) : base(correlationId)
    {
        // Only the sequence itself is null-checked. An empty sequence is accepted, and the
        // elements are not checked for null or for install type.
        ArgumentNullException.ThrowIfNull(installCommands, nameof(installCommands));
        // The reference is stored as given, without enumerating it here.
        _installCommands = installCommands;
    }

    public IEnumerable<SelreDorCommand> InstallCommands => _installCommands;
}
