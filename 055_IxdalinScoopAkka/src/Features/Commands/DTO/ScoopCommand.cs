/*
 * Request for one scoop operation on a component; the shorter constructor supplies an empty
 * argument array.
 */
namespace Ixdalin.Scoop.Akka.Features.Commands.DTO;

public record ScoopCommand(ScoopCommandType Command, string[] Arguments, string ComponentName)
{
    public ScoopCommand(ScoopCommandType command, string componentName) : this(command, System.Array.Empty<string>(), componentName)
    {
    }
};
