using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Validate metadata file
/// </summary>
/// <param name="CorrelationId">Identity correlation id of actions performed</param>
/// <param name="ComponentName">Component name</param>
/// <param name="Command">SelreDor command</param>
/// <param name="SourcePath">Source Path</param>
public record ValidateComponentMetadata(Guid CorrelationId, string ComponentName, SelreDorCommand Command, string SourcePath) : MessageComponentIdentifiable<Guid>(CorrelationId, ComponentName);
