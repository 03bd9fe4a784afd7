/*
 * Bundles a requester's configuration commands into one Sequence message.
 */
using Ixdalin.Foundation.Akka.Commands;

namespace ConfigurationProvider.Akka.Messages.Commands
{
    public sealed record SequenceConfigurationCommands(Guid RequesterId, Sequence<ConfigurationCommand> Commands); 
}
