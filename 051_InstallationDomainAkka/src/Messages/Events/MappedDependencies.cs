/*
 * Holds the commands produced from mapped dependencies; a null sequence is rejected at
 * construction.
 */
using Ixdalin.Foundation;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Messages.Events
{
    public class MappedDependencies
    {
        public MappedDependencies(IEnumerable<SelreDorCommand> commands)
        {
            Commands = commands.ThrowIfNull(nameof(commands));
        }

        public IEnumerable<SelreDorCommand> Commands { get; }
    }
}
