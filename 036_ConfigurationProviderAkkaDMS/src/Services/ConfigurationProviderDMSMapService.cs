/*
 * Implements the two conversions used by the DMS bridge actor: device things into camera
 * descriptors, and configuration commands into DMS commands. Both return an empty list for null or
 * empty input and otherwise keep input order.
 */
using ConfigurationProvider.Akka.Messages.Commands;
using DMS.Akka;
using DMS.Akka.Messages.Commands;

namespace ConfigurationProvider.Akka.DMS.Services;

public sealed class ConfigurationProviderDMSMapService : IConfigurationProviderDMSMapService
{
    public IEnumerable<CameraInfo> MapThingToCameras(IEnumerable<Thing> things)
    {
        IList<CameraInfo> result = new List<CameraInfo>();
        // Count() enumerates the sequence once here, and the loop below enumerates it again.
        if (things == null || things.Count() <= 0)
        {
            return result;
        }
        foreach (var thing in things)
        {
            // Keeps only the text after the last colon, so "device:cam-7" gives "cam-7"; an id
            // without a colon is used whole.
            var thingId = thing.ThingId.Split(":").LastOrDefault()!;
            result.Add(new CameraInfo(thingId));
        }
        return result;
    }
    /// <summary>
    /// Each input command yields at most one DMS command, so the result is never longer than the
    /// input.
    /// </summary>
    public IEnumerable<DMSCommand> CreateSequenceOfDMSCommands(
        IEnumerable<ConfigurationCommand> configurationCommands)
    {
        List<DMSCommand> result = new List<DMSCommand>();
        if (configurationCommands == null || configurationCommands.Count() <= 0)
        {
            return result;
        }
        foreach (var configurationCommand in configurationCommands)
        {
            // Command types other than remove, modify and add produce no device command; output
            // keeps input order.
            switch (configurationCommand.Command)
            {
                case ConfigurationCommandType.remove:
                    // Removal passes only the component id; add and modify below also pass the URL
                    // and credentials.
                    result.Add(new DMSCommand(configurationCommand.RequesterId, DMSCommandType.removeCamera,
                        configurationCommand.Component.Id));
                    break;
                case ConfigurationCommandType.modify:
                    result.Add(new DMSCommand(configurationCommand.RequesterId, DMSCommandType.modifyCamera,
                        configurationCommand.Component.Id, configurationCommand.Component.URL,
                        configurationCommand.Component.Username, configurationCommand.Component.Password));
                    break;
                case ConfigurationCommandType.add:
                    result.Add(new DMSCommand(configurationCommand.RequesterId, DMSCommandType.addCamera,
                        configurationCommand.Component.Id, configurationCommand.Component.URL,
                        configurationCommand.Component.Username, configurationCommand.Component.Password));
                    break;
            }
        }
        return result;
    }
}
