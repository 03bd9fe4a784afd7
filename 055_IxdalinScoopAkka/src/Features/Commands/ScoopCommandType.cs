/*
 * Lists the kinds of Scoop command that the command factory can generate.
 */
namespace Ixdalin.Scoop.Akka.Features.Commands;

public enum ScoopCommandType
{
    install = 0,
    update = 1,
    uninstall = 2,
    cleanCache = 3,
    scoopUpdate = 4,
    syncBucket = 5,
    getInstalledApps = 6,
}
