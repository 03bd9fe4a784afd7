/*
 * Pub-sub topic names shared by the actor and the services that answer it. Each name equals its
 * member name through nameof, so Commands.RegisterDevice is "RegisterDevice". The actor publishes
 * the Commands topics and subscribes to every Events topic except CloudConnectorNotification,
 * which it publishes itself. Command and event names are distinct, so commands and their reply
 * events never share a topic.
 */
namespace CloudConnector.Akka.Configurations;

public struct CloudConnectorAkka
{
    public struct Topics
    {
        public struct Commands
        {
            public static readonly string RegisterDevice = nameof(RegisterDevice);
            public static readonly string UnregisterDevice = nameof(UnregisterDevice);
            public static readonly string FetchRegistrationStatus = nameof(FetchRegistrationStatus);
            public static readonly string FetchConnectionStatus = nameof(FetchConnectionStatus);
            public static readonly string MapRegistrationInfo = nameof(MapRegistrationInfo);
        }

        public struct Events
        {
            public static readonly string DeviceRegistered = nameof(DeviceRegistered);
            public static readonly string DeviceUnregistered = nameof(DeviceUnregistered);
            public static readonly string RegistrationStatusUpdated = nameof(RegistrationStatusUpdated);
            public static readonly string ConnectionStatusUpdated = nameof(ConnectionStatusUpdated);
            public static readonly string RegistrationInfoMapped = nameof(RegistrationInfoMapped);
            public static readonly string CloudConnectorNotification = nameof(CloudConnectorNotification);
        }
    }
}
