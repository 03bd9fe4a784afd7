/*
 * Older command shape with a string correlation id and a wrapped Timeout, which maps onto
 * SelreDorCommand field by field, plus a holder that pairs a main older command with the commands
 * still to run.
 */
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

/// <summary>
/// Older-protocol command shape, turned into SelreDorCommand by the implicit conversion below.
/// </summary>
public record SelreDorCommandv210
{
    /// <summary>
    /// Message sender
    /// </summary>
    public Guid RequesterId { get; init; }

    public CommandTypev210 Command { get; init; }
    public string ComponentName { get; init; }
    public string ComponentVersion { get; init; }
    public Timeout Timeout { get; init; }
    public string MetadataRepository { get; init; }
    public string CorrelationId { get; init; }
    public string CurrentVersion { get; init; }
    public bool Reboot { get; init; }

    /// <summary>
    /// RequesterId becomes the new message's correlation id and CorrelationId becomes its operation
    /// correlation id. Display name and metadata checksum are empty and the binaries repository is
    /// null. Timeout must be non-null because its Duration is read.
    /// </summary>
    public static implicit operator SelreDorCommand(SelreDorCommandv210 older)
    {
        return new SelreDorCommand(
            older.RequesterId,
            older.CorrelationId,
            ConvertCommandType(older.Command),
            older.ComponentName,
            older.ComponentVersion,
            older.MetadataRepository,
            older.Timeout.Duration,
            older.CurrentVersion,
            older.Reboot,
            string.Empty,
            string.Empty,
            null);
    }

    /// <summary>
    /// Any value not matched by the five arms maps to info instead of throwing.
    /// </summary>
    private static SelreDorCommandType ConvertCommandType(CommandTypev210 type)
    {
        return type switch
        {
            CommandTypev210.install => SelreDorCommandType.install,
            CommandTypev210.update => SelreDorCommandType.update,
            CommandTypev210.start => SelreDorCommandType.start,
            CommandTypev210.uninstall => SelreDorCommandType.uninstall,
            CommandTypev210.syncMetadata => SelreDorCommandType.syncMetadata,
            _ => SelreDorCommandType.info
        };
    }
}

/// <summary>
/// Stores the given sequence reference without copying or enumerating it.
/// </summary>
public class RemainingCommandsDetailsv210
{
    public RemainingCommandsDetailsv210(SelreDorCommandv210 mainCommand, IEnumerable<SelreDorCommandv210> remainingCommands)
    {
        MainCommand = mainCommand;
        RemainingCommands = remainingCommands;
    }

    public SelreDorCommandv210 MainCommand { get; init; }

    public IEnumerable<SelreDorCommandv210> RemainingCommands { get; init; }
}
