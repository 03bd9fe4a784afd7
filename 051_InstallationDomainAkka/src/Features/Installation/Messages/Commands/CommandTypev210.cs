namespace InstallationDomain.Akka.Features.Installation.Messages.Commands
{
    /// <summary>
    /// Same members in the same order as SelreDorCommandType, so the integer values match.
    /// </summary>
    public enum CommandTypev210
    {
        install,
        update,
        start,
        uninstall,
        syncMetadata,
        info
    }
}
