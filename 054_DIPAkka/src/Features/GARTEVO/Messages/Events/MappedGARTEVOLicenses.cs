/*
 * Result event for a licence-mapping request, wrapping either a detail collection or an exception
 * in a Result keyed by correlation id; the two convenience constructors build the Ok or Error case
 * and forward to the primary constructor.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using DIP.Akka.Features.GARTEVO.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.GARTEVO.Messages.Events;

/// <summary>
/// Result for MapGARTEVOLicenses. It holds either the licence details or the exception, keyed by
/// correlation id.
/// </summary>
public record MappedGARTEVOLicenses : MappedEventResult<Guid, IReadOnlyCollection<GARTEVOLicenseDetails>, Exception>
{
    /// <summary>
    /// The topic equals the record name, so publishers and subscribers agree on it without a
    /// separate shared constant.
    /// </summary>
    public static readonly string TOPIC = nameof(MappedGARTEVOLicenses);

    public MappedGARTEVOLicenses(Guid correlationId, Result<IReadOnlyCollection<GARTEVOLicenseDetails>, Exception> outcome)
        : base(correlationId, outcome)
    {
    }

    public MappedGARTEVOLicenses(
        Guid correlationId,
        IReadOnlyCollection<GARTEVOLicenseDetails> details)
        : this(correlationId, Result.Ok<IReadOnlyCollection<GARTEVOLicenseDetails>>(details))
    {
    }

    public MappedGARTEVOLicenses(Guid correlationId, Exception ex) : this(correlationId,
        Result.Error<IReadOnlyCollection<GARTEVOLicenseDetails>>(ex))
    {
    }
}
