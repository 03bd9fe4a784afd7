using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Process metadata file
/// </summary>
public record ProcessMetadata : MessageIdentifiable<Guid>
{
    /// <summary>
    /// SelreDorCommand
    /// </summary>
    public SelreDorCommand Command { get; }

	/// <summary>
	/// Initializes a new <see cref="ProcessMetadata"/>
	/// </summary>
	/// <param name="correlationId">Identity correlation id of actions performed</param>
	/// <param name="command">SelreDorCommand</param>
	/// <exception cref="ArgumentNullException"><paramref name="command"/> was <see langword="null"/>.</exception>
	public ProcessMetadata(Guid correlationId, SelreDorCommand command) : base(correlationId)
    {
        // A null command is rejected here, so handlers can read Command without a null check; the
        // reference is kept as passed, and record equality defers to its Equals.
        ArgumentNullException.ThrowIfNull(command);
		Command = command;
    }
}
