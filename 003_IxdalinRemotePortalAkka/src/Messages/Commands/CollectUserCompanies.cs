using System;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Messages.Contract;

namespace Ixdalin.RemotePortal.Akka.Messages.Commands;


/// <summary>
/// Command used to manage process of getting user companies using username and password.
/// </summary>
public record CollectUserCompanies : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CollectUserCompanies"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation id used to identify this command.</param>
    /// <param name="data">Authentication details to login and collect remote portal companies for logged user.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public CollectUserCompanies(Guid correlationId, AuthenticationDetails data) : base(correlationId)
    {
        // Data is get-only and set only here, so it is never null after construction. The username
        // and password overload builds an AuthenticationDetails, so it never passes null to this
        // check.
        ArgumentNullException.ThrowIfNull(data);
        
        // The instance is held as passed, not copied.
        Data = data;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectUserCompanies"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation id used to identify this command.</param>
    /// <param name="username">Username used to authenticate user in remote portal.</param>
    /// <param name="password">Password used to authenticate user in remote portal.</param>
    public CollectUserCompanies(Guid correlationId, string username, string password) : this(correlationId, new AuthenticationDetails(username, password))
    {
    }
    
    /// <summary>
    /// Data containing used username, password and user domain.
    /// </summary>
    public AuthenticationDetails Data { get; }
    
    /// <summary>
    /// Topic name equal to the type name, following the same pattern as the event topics.
    /// </summary>
    public static readonly string TOPIC = "CollectUserCompanies";
}
