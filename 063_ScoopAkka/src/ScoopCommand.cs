/*
 * Lists the requestable Scoop operations: queries, maintenance and app management.
 */
namespace Scoop.Akka;

public enum ScoopCommand
{
    GetInstalledApps,
    CleanCache,
    ScoopUpdate,
    SyncRepository,
    Install,
    Update,
    Uninstall,
}
