using SelreDor.UI.Akka.Features.Installation.Actors;
using static SelreDor.UI.Akka.DTOs;
using Version = System.Version;

namespace SelreDor.UI.ViewModels.OperationMode;

/// <summary>
/// Builds the list's view model of an operation mode from the actors' OperationModeItem: one version, which is also
/// the selection, carrying the item's folders, remote URL, priority and the item itself.
/// </summary>
public static class OperationModeItemExtensions
{
    public static OperationModeViewModel ToOperationModeViewModel(this InstallerActor.InstallOperationModeCommand command, string releaseNotesFileNamePrefix) =>
        command.OperationModeItem.ToOperationModeViewModel(releaseNotesFileNamePrefix);

    public static OperationModeViewModel ToOperationModeViewModel(this OperationModeItem operationModeItem, string releaseNotesFileNamePrefix)
    {
        var version = new OperationModeVersionViewModel(Version.Parse(operationModeItem.Version), operationModeItem.MetadataFileName, operationModeItem.FullPath, operationModeItem.License, operationModeItem.Timeout, operationModeItem.DisplayTimeout, operationModeItem.Packages, operationModeItem.Name, releaseNotesFileNamePrefix)
            .SetRootDirectory(operationModeItem.RootDirectory)
            .SetDirectory(operationModeItem.Directory)
            .SetRemoteUrl(operationModeItem.RemoteUrl)
            .SetPriority(operationModeItem.Priority)
            .SetOperationModeItemReference(operationModeItem);

        return new OperationModeViewModel(operationModeItem.Name, operationModeItem.DisplayName, version);
    }
}
