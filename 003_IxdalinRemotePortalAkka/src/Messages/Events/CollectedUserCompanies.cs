using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Messages.Contract.Events;

namespace Ixdalin.RemotePortal.Akka.Messages.Events;


/// <summary>
/// Event emitted when process of getting user companies using username and password was successfully finished.
/// </summary>
/// <param name="CorrelationId">Correlation id used to identify the initial command.</param>
/// <param name="Outcome">Outcome o collecting user companies containing <see cref="CompanyDetails"/> collection in a case of success
/// or <see cref="GetCompaniesStatus"></see> in a case of error occured.</param>
public record CollectedUserCompanies : MappedEventResult<Guid, IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>
{
    /// <summary>
    /// A null outcome throws ArgumentNullException in the base, and the two overloads below pass
    /// through this check as well.
    /// </summary>
    public CollectedUserCompanies(Guid correlationId, Result<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus> outcome) : base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Wraps the collection as the success side of the outcome.
    /// </summary>
    public CollectedUserCompanies(Guid correlationId, IReadOnlyCollection<CompanyDetails> details) : this(correlationId, Result.Ok<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>(details)) 
    {
    }

    /// <summary>
    /// Wraps the status as the error side. Any status can be passed here, SUCCESS included.
    /// </summary>
    public CollectedUserCompanies(Guid correlationId, GetCompaniesStatus ex) : this(correlationId, Result.Error<IReadOnlyCollection<CompanyDetails>, GetCompaniesStatus>(ex))
    {

    }
    
    /// <summary>
    /// Topic name equal to the type name.
    /// </summary>
    public static readonly string TOPIC = "CollectedUserCompanies";
}
