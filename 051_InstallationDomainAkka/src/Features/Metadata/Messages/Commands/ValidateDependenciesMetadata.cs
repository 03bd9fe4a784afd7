using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Messages.Contract;
using System.Collections.Generic;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Validate dependencies metadata file
/// </summary>
public record ValidateDependenciesMetadata : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Dependencies
    /// </summary>
    public IEnumerable<string> Dependencies { get; }

    /// <summary>
    /// Source Path
    /// </summary>
    public string SourcePath { get; }
    /// <summary>
    /// SelreDor command
    /// </summary>
    public SelreDorCommand Command { get; }

    /// <summary>
    /// Initializes a new <see cref="ValidateDependenciesMetadata"/>
    /// </summary>
    /// <param name="correlationId">Identity correlation id of actions performed</param>
    /// <param name="dependencies">Dependencies</param>
    /// <param name="sourcePath">Source Path</param>
    /// <param name="command">SelreDor command</param>
    /// <exception cref="ArgumentNullException"><paramref name="dependencies"/> or <paramref name="command"/> was <see langword="null"/>.</exception>
    public ValidateDependenciesMetadata(Guid correlationId, IEnumerable<string> dependencies, string sourcePath, SelreDorCommand command) : base(correlationId)
    {
        // Only dependencies and command are checked; sourcePath may be null, empty or whitespace,
        // unlike the path checks in the other metadata commands.
        ArgumentNullException.ThrowIfNull(dependencies);
        ArgumentNullException.ThrowIfNull(command);

        // The sequence is kept as passed, not copied: an empty one is allowed, a lazy query runs
        // again on each enumeration, and record equality compares it by reference.
        Dependencies = dependencies;
        SourcePath = sourcePath;
		Command = command;
    }
}
