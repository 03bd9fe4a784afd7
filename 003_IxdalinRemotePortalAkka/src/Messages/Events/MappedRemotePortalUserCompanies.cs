using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Messages.Contract.Events;

namespace Ixdalin.RemotePortal.Akka.Messages.Events;


/// <summary>
/// Event emitted when process of mapping user companies using username and password was successfully finished.
/// </summary>
/// <param name="CorrelationId">Correlation id used to identify the initial command.</param>
/// <param name="Outcome">Outcome o mapping user companies containing <see cref="CompanyDetails"/> collection with mapped data in a case of success
/// or <see cref="GetCompaniesStatus"></see> in a case of error occured.</param>
public record MappedRemotePortalUserCompanies : MappedEventResult<Guid, IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>
{
    /// <summary>
    /// Same shape as CollectedUserCompanies. Record equality also compares the runtime type, so the
    /// two events are never equal even with the same id and outcome.
    /// </summary>
    public MappedRemotePortalUserCompanies(Guid correlationId, Result<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus> outcome) : base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Wraps the mapped collection as the success side.
    /// </summary>
    public MappedRemotePortalUserCompanies(Guid correlationId, IReadOnlyCollection<CompanyDetails> details) : this(correlationId, Result.Ok<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>(details)) 
    {
    }

    /// <summary>
    /// Wraps the status as the error side; a null outcome is still rejected in the base.
    /// </summary>
    public MappedRemotePortalUserCompanies(Guid correlationId, GetCompaniesStatus ex) : this(correlationId, Result.Error<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>(ex))
    {

    }
    
    /// <summary>
    /// Topic name equal to the type name.
    /// </summary>
    public static readonly string TOPIC = "MappedRemotePortalUserCompanies";
}
