/*
 * Contract for the mapping service that the actor receives through its constructor, keeping the
 * conversion rules out of the actor.
 */
using ConfigurationProvider.Akka.Messages.Commands;
using DMS.Akka;
using DMS.Akka.Messages.Commands;

namespace ConfigurationProvider.Akka.DMS.Services;

public interface IConfigurationProviderDMSMapService
{
    IEnumerable<CameraInfo> MapThingToCameras(IEnumerable<Thing> things);
    
    IEnumerable<DMSCommand> CreateSequenceOfDMSCommands(IEnumerable<ConfigurationCommand> configurationCommands);
}
