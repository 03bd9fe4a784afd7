/*
 * Command kinds a SelreDorCommand carries; the manager acts only on install and start.
 */
namespace InstallationDomain.Akka.Features.Installation
{
    public enum SelreDorCommandType
    {
        install,
        update,
        start,
        uninstall,
        syncMetadata,
        info
    }
}
