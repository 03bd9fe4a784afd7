/*
 * Carries one request to install, update, start, uninstall, sync metadata for or query a named
 * component, as a record with init-only properties and value equality. Every constructor chains
 * into the nine-parameter one, which fills the omitted metadata repository, correlation id and
 * current version with empty strings and sets Reboot to false. Those three properties are
 * nullable, but the constructors store empty strings there unless a caller passes null or sets
 * them through an initializer or with-expression.
 */
#nullable enable
using Ixdalin.Foundation;
using System;

namespace SharedDomain.Messages.Commands;

public record SelreDorCommand
{
    /// <summary>
    /// Yields Guid.Empty as the requester, an install command, an empty name and version, and the
    /// Timeout type's default value; the null-forgiving default only silences the nullability
    /// warning and does not supply a timeout.
    /// </summary>
    public SelreDorCommand() : this(requesterId : default, command : CommandType.install, componentName : string.Empty, componentVersion : string.Empty, timeout : default!)
    {}

    /// <summary>
    /// Takes a non-nullable version; metadata repository, correlation id and current version become
    /// empty strings, and Reboot is false.
    /// </summary>
    public SelreDorCommand(Guid requesterId,
                         CommandType command,
                         string componentName,
                         string componentVersion, Timeout timeout)
        :this(requesterId, command, componentName, componentVersion, timeout, string.Empty, string.Empty, string.Empty, false)
    {
    }
    
    public SelreDorCommand(Guid requesterId,
                         CommandType command,
                         string componentName,
                         string? componentVersion,
                         Timeout timeout, string metadataRepository)
        :this(requesterId, command, componentName, componentVersion, timeout, metadataRepository, string.Empty,string.Empty, false)
    {
    }

    public SelreDorCommand(Guid requesterId,
                         CommandType command,
                         string componentName,
                         string? componentVersion,
                         Timeout timeout,
                         string metadataRepository,
                         string correlationId)
        : this(requesterId, command, componentName, componentVersion, timeout, metadataRepository, correlationId, string.Empty, false)
    {
    }

    public SelreDorCommand(Guid requesterId, 
                         CommandType command, 
                         string componentName,
                         string? componentVersion,
                         Timeout timeout,
                         string metadataRepository,
                         string correlationId,
                         string currentVersion,
                         bool reboot)
    {
        // Only the requester id and command go through ThrowIfNull; the name, version, timeout and
        // remaining strings are stored exactly as given, including null where the parameter allows
        // it.
        this.RequesterId = requesterId.ThrowIfNull(paramName: nameof(requesterId));
        this.Command = command.ThrowIfNull(paramName: nameof(command));
        this.ComponentName = componentName;
        this.ComponentVersion = componentVersion;
        this.Timeout = timeout;
        this.MetadataRepository = metadataRepository;
        this.CorrelationId = correlationId;
        this.CurrentVersion = currentVersion;
        this.Reboot = reboot;
    }

    public Guid RequesterId { get; init; }

    public CommandType Command { get; init; }

    public string ComponentName { get; init; }

    public string? ComponentVersion { get; init; }

    public Timeout Timeout { get; init; }

    public string? MetadataRepository { get; init; }

    public string? CorrelationId { get; init; }

    public string? CurrentVersion { get; init; }

    public bool Reboot { get; init; }

}
