using System;
using System.Collections.Generic;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

using InstallationDomain.Akka.Messages.Contract;

/// <summary>
/// Represents a collection of the validation results for a specific installation.
/// </summary>
/// <param name="CorrelationId">The <see cref="CorrelationId"/> which identifies the validation run.</param>
/// <param name="Validations">The validation results.</param>
/// <remarks>Is emitted from the update registry actor.</remarks>
public record InstallCommandsValidated : 
    MessageIdentifiable<Guid>
{
    private readonly IEnumerable<InstallCommandValidated> validations;

    public InstallCommandsValidated(Guid correlationId, IEnumerable<InstallCommandValidated> validations) : base(correlationId)
    {
        // A null sequence throws, but an empty one is accepted. The reference is kept as given,
        // not copied, so a lazy or changing source is enumerated only when read.
        ArgumentNullException.ThrowIfNull(validations);
        this.validations = validations;
    }

    public IEnumerable<InstallCommandValidated> Validations => validations;
}
