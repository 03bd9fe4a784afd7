using Akka.Actor;
using CloudConnector.Akka.Configurations;
using CloudConnector.Akka.Messages.Commands;
using SelreDor.UI.Domain.Contract;

namespace SelreDor.UI.Akka.Services;

/// <summary>
/// Forwards device requests to the cloud connector actor. Every call is fire-and-forget, so no
/// result or error reaches the caller here.
/// </summary>
public sealed class CloudConnectorService : ICloudConnectorService
{
    /// <summary>
    ///     Register the device by using authentication credentials (<see cref="RegisterDevice" />).
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="password"></param>
    public void RegisterDevice(string userId, string password)
    {
        // The credentials are passed on unchanged inside the command message.
        var command = new RegisterDevice(userId, password);
        TellToCloudConnectorActor(command);
    }

    /// <summary>
    ///     Unregister the device from the cloud (<see cref="UnregisterDevice" />).
    /// </summary>
    public void UnregisterDevice()
    {
        var command = new UnregisterDevice();
        TellToCloudConnectorActor(command);
    }

    /// <summary>
    ///     Send a request for a new remote id (<see cref="MapRegistrationInfo" />).<br />
    ///     The remote id can be used to access this system.
    /// </summary>
    public void RequestRemoteId()
    {
        // The new remote id is not returned here; only the request is sent.
        var command = new MapRegistrationInfo();
        TellToCloudConnectorActor(command);
    }

    /// <summary>
    ///     Triggers the <see cref="global::CloudConnector.Akka" /> actor implementation.
    /// </summary>
    /// <param name="msg"></param>
    private static void TellToCloudConnectorActor(object msg)
    {
        // Tell returns at once; the caller cannot tell whether the actor handled the message.
        CloudConnectorSystemActors.CloudConnectorActor.Tell(msg);
    }
}
