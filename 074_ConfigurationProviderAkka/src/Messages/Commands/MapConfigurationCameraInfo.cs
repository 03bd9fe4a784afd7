/*
 * Asks for the configuration's camera list on behalf of a requester.
 */
namespace ConfigurationProvider.Akka.Messages.Commands
{
    public sealed class MapConfigurationCameraInfo(Guid requesterId)
    {
        public Guid RequesterId { get; } = requesterId;
    }
}
