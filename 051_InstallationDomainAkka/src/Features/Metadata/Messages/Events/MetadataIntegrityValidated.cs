using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

using Ixdalin.Foundation;

using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MappedEventResult{M, T, E}"/>
public record MetadataIntegrityValidated
    : MappedEventResult<Guid, IReadOnlyDictionary<string, bool>, Exception>
{
    /// <inheritdoc cref="MappedEventResult{M, T, E}.MappedEventResult(M, Result{T, E}, MemberInfo)"/>
    public MetadataIntegrityValidated(Guid correlationId, Result<IReadOnlyDictionary<string, bool>, Exception> outcome)
        : base(correlationId, outcome)
    { }
    /// <inheritdoc cref="MappedEventResult{M, T, E}.MappedEventResult(M, Ixdalin.Foundation.Result{T, E}, MemberInfo)"/>
    public MetadataIntegrityValidated(Guid correlationId, IReadOnlyDictionary<string, bool> validation)
        : this(correlationId, Result.Ok<IReadOnlyDictionary<string, bool>>(validation))
    { }
    /// <inheritdoc cref="MappedEventResult{M, T, E}.MappedEventResult(M, Ixdalin.Foundation.Result{T, E}, MemberInfo)"/>
    public MetadataIntegrityValidated(Guid correlationId, Exception ex)
        : this(correlationId, Result.Error<IReadOnlyDictionary<string, bool>>(ex))
    { }
}
