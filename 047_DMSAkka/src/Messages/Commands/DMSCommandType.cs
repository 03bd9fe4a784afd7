/*
 * Lists the DMS command kinds: add, remove or modify a camera, or sync.
 */
namespace DMS.Akka.Messages.Commands;
public enum DMSCommandType
{
    addCamera,
    removeCamera,
    modifyCamera,
    SyncSignal
}
