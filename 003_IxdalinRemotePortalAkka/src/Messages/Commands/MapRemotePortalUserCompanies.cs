using System;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Messages.Contract;

namespace Ixdalin.RemotePortal.Akka.Messages.Commands;


/// <summary>
/// Command used to manage process of mapping user companies using username and password.
/// </summary>
public record MapRemotePortalUserCompanies : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MapRemotePortalUserCompanies"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation id used to identify this command.</param>
    /// <param name="data">Authentication details to login and collect remote portal companies for logged user. These companies are used than to be mapped</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MapRemotePortalUserCompanies(Guid correlationId, AuthenticationDetails data) : base(correlationId)
    {
        // Rejects null before assignment, so Data is never null once the command exists. The
        // overload taking username and password always supplies a new AuthenticationDetails.
        ArgumentNullException.ThrowIfNull(data);
        
        // Same data contract as CollectUserCompanies; only the record type and TOPIC tell the two
        // commands apart.
        Data = data;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MapRemotePortalUserCompanies"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation id used to identify this command.</param>
    /// <param name="username">Username used to authenticate user in remote portal.</param>
    /// <param name="password">Password used to authenticate user in remote portal.</param>
    public MapRemotePortalUserCompanies(Guid correlationId, string username, string password) : this(correlationId, new AuthenticationDetails(username, password))
    {
    }
    
    /// <summary>
    /// Data containing used username, password and user domain.
    /// </summary>
    public AuthenticationDetails Data { get; }
    
    /// <summary>
    /// Topic name equal to the type name.
    /// </summary>
    public static readonly string TOPIC = "MapRemotePortalUserCompanies";
}
