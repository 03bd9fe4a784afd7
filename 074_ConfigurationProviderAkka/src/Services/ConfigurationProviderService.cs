/*
 * Compares the cameras reported by a provider with the cameras already in the configuration and
 * derives the commands that reconcile them. Cameras are matched only by Id, using case-sensitive
 * string equality. Each command gets its own new Guid as its requester id.
 */
using ConfigurationProvider.Akka.Messages.Commands;
using System.Collections.Immutable;

namespace ConfigurationProvider.Akka.Services
{
    public sealed class ConfigurationProviderService : IConfigurationProviderService
    {
        public IEnumerable<ConfigurationCommand> CreateSequenceOfCommands(IEnumerable<CameraInfo> providerCameras, IEnumerable<CameraInfo> configurationCameras)
        {
            List<ConfigurationCommand> commands = [];
            // A null collection counts the same as an empty one.
            bool thereAreProviderCameras = providerCameras != null && providerCameras.Count() > 0;
            bool thereAreConfigurationCameras = configurationCameras != null && configurationCameras.Count() > 0;
            if (!thereAreProviderCameras && !thereAreConfigurationCameras)
                return commands; // empty

            if (thereAreProviderCameras && !thereAreConfigurationCameras)
            {
                commands = providerCameras.ToList().ConvertAll(cam => new ConfigurationCommand(Guid.NewGuid(), ConfigurationCommandType.add, cam));
                return commands; // Add command for cameras of the Config
            }

            if (!thereAreProviderCameras && thereAreConfigurationCameras)
            {
                commands = configurationCameras.ToList().ConvertAll(cam => new ConfigurationCommand(Guid.NewGuid(), ConfigurationCommandType.remove, cam));
                return commands; // Remove commands for all cameras
            }

            // When both lists have cameras, adds and modifies come first, in provider order, and
            // removes follow. For example, provider {A,B} and configuration {B,C} yield add A,
            // modify B and remove C.
            foreach (var providerCam in providerCameras!)
            {
                // A provider camera whose Id already exists is sent as a modify with the
                // provider's data, even if nothing about it changed.
                if (!configurationCameras!.Any(cam => cam.Id.Equals(providerCam.Id)))
                    commands.Add(new ConfigurationCommand(Guid.NewGuid(), ConfigurationCommandType.add, providerCam));
                else if (configurationCameras!.Any(cam => cam.Id.Equals(providerCam.Id)))
                    commands.Add(new ConfigurationCommand(Guid.NewGuid(), ConfigurationCommandType.modify, providerCam));
            }

            // Configuration cameras that the provider no longer reports are removed.
            foreach (var configurationCam in configurationCameras!)
            {
                if (!providerCameras!.Any(cam => cam.Id.Equals(configurationCam.Id)))
                    commands.Add(new ConfigurationCommand(Guid.NewGuid(), ConfigurationCommandType.remove, configurationCam));
            }

            return commands;
        }
    }
}
