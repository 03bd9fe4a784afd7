using System;
using System.Runtime.CompilerServices;

using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MappedComponentEventResult{M, T, E}"/>
public sealed record ComponentMetadataValidated
    : MappedComponentEventResult<Guid, SelreDorCommand, MetadataValidationStatus>
{
    /// <inheritdoc cref="MappedComponentEventResult{M, T, E}.MappedComponentEventResult(M, string, System.Collections.Generic.IReadOnlyCollection{ErrorDetail}, T?)"/>
    public ComponentMetadataValidated(
        Guid correlationId,
        string componentName,
        Ixdalin.Foundation.Result<SelreDorCommand, MetadataValidationStatus> outcome)
        : base(correlationId, componentName, outcome)
    { }
    /// <inheritdoc cref="MappedComponentEventResult{M, T, E}.MappedComponentEventResult(M, string, System.Collections.Generic.IReadOnlyCollection{ErrorDetail}, T?)"/>
    public ComponentMetadataValidated(
        Guid correlationId,
        string componentName,
        SelreDorCommand command)
        : this(correlationId, componentName, Ixdalin.Foundation.Result.Ok<SelreDorCommand, MetadataValidationStatus>(command))
    { }
    /// <inheritdoc cref="MappedComponentEventResult{M, T, E}.MappedComponentEventResult(M, string?, System.Collections.Generic.IReadOnlyCollection{ErrorDetail})"/>
    public ComponentMetadataValidated(
        Guid correlationId,
        string componentName,
        MetadataValidationStatus status)
        : this(correlationId, componentName, Ixdalin.Foundation.Result.Error<SelreDorCommand, MetadataValidationStatus>(status))
    { }
}
