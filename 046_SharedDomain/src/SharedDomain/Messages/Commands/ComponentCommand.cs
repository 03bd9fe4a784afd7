/*
 * A string-only component command, with a static New factory that passes value, arguments and
 * component straight to the constructor.
 */
using Ixdalin.Foundation;
namespace SharedDomain.Messages.Commands
{
    public record ComponentCommand(string command, string arguments, string component)
        : ComponentCommand<string, string, string>(command, arguments, component)
    {
        public static ComponentCommand New(string value, string arguments, string component)
            => new(value, arguments, component);
    }
}
