namespace Ixdalin.RemotePortal.Akka.DTO;

/// <summary>
/// The record class for the authentication details.
/// </summary>
/// <param name="Username">The username of the user</param>
/// <param name="Password">The password of the user</param>
public record AuthenticationDetails(string Username, string Password);
