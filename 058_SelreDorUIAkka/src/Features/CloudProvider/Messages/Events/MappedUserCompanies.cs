/*
 * Event that answers a request, keyed by a correlation Guid, with either a collection of user
 * company details or a GetCompaniesStatus error, held as one Result and passed to the
 * MappedEventResult base.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using Ixdalin.RemotePortal.Akka;
using SelreDor.UI.Akka.Features.CloudProvider.DTOs;
using static SelreDor.UI.Akka.Messages.Events.Contracts;

namespace SelreDor.UI.Akka.Features.CloudProvider.Messages.Events;

public sealed record MappedUserCompanies : MappedEventResult<Guid, IReadOnlyCollection<UserCompanyDetails>, GetCompaniesStatus>
{
    public static readonly Type TOPIC = typeof(MappedUserCompanies);

    public MappedUserCompanies(Guid correlationId, Result<IReadOnlyCollection<UserCompanyDetails>, GetCompaniesStatus> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// A details collection is wrapped in Result.Ok, and a status (next constructor) in
    /// Result.Error; both forward to the outcome constructor.
    /// </summary>
    public MappedUserCompanies(Guid correlationId, IReadOnlyCollection<UserCompanyDetails> details)
        : this(correlationId, Result.Ok<IReadOnlyCollection<UserCompanyDetails>, GetCompaniesStatus>(details))
    {
    }

    public MappedUserCompanies(Guid correlationId, GetCompaniesStatus ex)
        : this(correlationId, Result.Error<IReadOnlyCollection<UserCompanyDetails>, GetCompaniesStatus>(ex))
    {
    }
}
