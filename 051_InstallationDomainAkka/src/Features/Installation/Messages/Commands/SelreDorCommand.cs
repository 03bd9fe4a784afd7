/*
 * Immutable command describing one component action, with its command type, component name and
 * version, repositories, timeout and checksums, tied to both a Guid correlation id and a string
 * operation correlation id. The two shorter argument constructors chain into the full one and fill
 * the values they omit with empty strings or false. The parameterless constructor leaves every
 * property at its default for init-only assignment. TOPIC holds the type name.
 */
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

public record SelreDorCommand : MessageIdentifiable<Guid>, IEquatable<SelreDorCommand>
{
    public SelreDorCommand(
        Guid correlationId,
        string operationCorrelationId,
        SelreDorCommandType command,
        string componentName,
        string componentVersion,
        string metadataRepository,
        TimeSpan timeout,
        string currentVersion,
        bool reboot,
        string componentDisplayName,
        string metadataFileSHA256,
        string? binariesRepository = null) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(command);

        OperationCorrelationId = operationCorrelationId;

        Command = command;
        ComponentName = componentName;
        ComponentVersion = componentVersion;
        MetadataRepository = metadataRepository;
        Timeout = timeout;
        CurrentVersion = currentVersion;
        Reboot = reboot;
        ComponentDisplayName = componentDisplayName;
        BinariesRepository = binariesRepository;
        MetadataFileSHA256 = metadataFileSHA256;
    }

    /// <summary>
    /// Shorthand without current version, reboot flag or display name, which become empty, false
    /// and empty.
    /// </summary>
    public SelreDorCommand(
        Guid correlationId,
        string operationCorrelationId,
        SelreDorCommandType command,
        string componentName,
        string componentVersion,
        string metadataRepository,
        TimeSpan timeout,
        string metadataFileSHA256,
        string? binariesRepository = null) : this(correlationId, operationCorrelationId, command, componentName, componentVersion, metadataRepository, timeout, string.Empty, false, string.Empty, metadataFileSHA256, binariesRepository)
    {
    }

    /// <summary>
    /// Minimal form where every string other than component name and metadata repository is empty,
    /// including the binaries repository, which is empty here rather than null as in the other
    /// constructors' default.
    /// </summary>
    public SelreDorCommand(Guid correlationId, SelreDorCommandType command, string componentName, TimeSpan timeout, string metadataRepository) : this(correlationId, string.Empty, command, componentName, string.Empty, metadataRepository, timeout, string.Empty, false, string.Empty, string.Empty, string.Empty)
    {
    }

    /// <summary>
    /// Leaves the strings null and Command at its default, so values come only through the init
    /// setters.
    /// </summary>
    public SelreDorCommand() : base(Guid.Empty)
    {
    }

    public string OperationCorrelationId { get; init; }

    public SelreDorCommandType Command { get; init; }

    public string ComponentName { get; init; }

    public string ComponentVersion { get; init; }

    public string MetadataRepository { get; init; }

    public TimeSpan Timeout { get; init; }

    public string CurrentVersion { get; init; }

    public bool Reboot { get; init; }

    public string ComponentDisplayName { get; init; }

    /// <summary>
    /// No constructor assigns this or BinariesDestination; they are set only through an object
    /// initializer or a with expression.
    /// </summary>
    public string BinariesFileSHA256 { get; init; }

    public string BinariesDestination { get; init; }

    public string BinariesRepository { get; init; }

    public string MetadataFileSHA256 { get; init; }

    public static readonly string TOPIC = nameof(SelreDorCommand);
}
