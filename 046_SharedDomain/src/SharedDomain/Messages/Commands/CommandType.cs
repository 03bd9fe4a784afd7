/*
 * Lists six command operations; the default value, zero, is install.
 */
namespace SharedDomain.Messages.Commands
{
    public enum CommandType
    {
        install,
        update,
        start,
        uninstall,
        syncMetadata,
        info
    };
}
