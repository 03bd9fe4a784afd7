/*
 * Turns provider and configuration camera lists into configuration commands that the actor
 * publishes as a sequence.
 */
using ConfigurationProvider.Akka.Messages.Commands;

namespace ConfigurationProvider.Akka.Services
{
    public interface IConfigurationProviderService
    {
        IEnumerable<ConfigurationCommand> CreateSequenceOfCommands(IEnumerable<CameraInfo> providerCameras, IEnumerable<CameraInfo> configurationCameras);
    }
}
