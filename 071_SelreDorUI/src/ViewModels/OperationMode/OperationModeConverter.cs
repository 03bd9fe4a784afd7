/*
 * Extension methods that build an OperationModeViewModel from an install command or directly from
 * its item; the command overload just unwraps the item.
 */
using System;
using System.Runtime.CompilerServices;
using SelreDor.UI.Akka.Features.OperationMode.DTOs;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;

#nullable enable
namespace SelreDor.UI.ViewModels.OperationMode
{
    public static class OperationModeConverter
    {
        public static OperationModeViewModel ConvertTo(this InstallOperationMode installOperationMode, string releaseNotesFileNamePrefix)
        {
            return installOperationMode.OperationModeItem.ConvertTo(releaseNotesFileNamePrefix);
        }

        public static OperationModeViewModel ConvertTo(this OperationModeItem operationModeItem, string releaseNotesFileNamePrefix)
        {
            // Version.Parse throws on a malformed version string, MetadataFileName is taken as
            // non-null, and the package list is copied into a set so duplicates collapse.
            OperationModeVersionViewModel operationModeVersionViewModel = new OperationModeVersionViewModel(Version.Parse(operationModeItem.Version), operationModeItem.MetadataFileName!, operationModeItem.FullPath, operationModeItem.License, operationModeItem.Timeout, operationModeItem.DisplayTimeout, operationModeItem.Packages.ToHashSet(), operationModeItem.Name, releaseNotesFileNamePrefix);
            return new OperationModeViewModel(operationModeItem.Name, operationModeItem.DisplayName, operationModeVersionViewModel);
        }
    }
}
