using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MessageIdentifiable{T}"/>
public record DependenciesMetadataValidated
    : MessageIdentifiable<Guid>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="DependenciesMetadataValidated"/> class.
    /// </summary>
    /// <param name="correlationId">
    ///     Identifies the current message.
    /// </param>
    /// <param name="validations">
    ///     The collection of validations.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="validations"/> is <see langword="null"/>.
    /// </exception>
    public DependenciesMetadataValidated(
        Guid correlationId,
        IEnumerable<ComponentMetadataValidated> validations)
        : base(correlationId)
    {
        // The sequence is stored as given, not copied. A lazy sequence is enumerated again by each
        // reader, possibly more than once. An empty sequence is accepted.
        ArgumentNullException.ThrowIfNull(validations);
        Validations = validations;
    }

    /// <summary>
    ///     The collection of validations.
    /// </summary>
    public IEnumerable<ComponentMetadataValidated> Validations { get; }
}
