/*
 * Translates a command request into an ordered list of ComponentCommand steps, each a PowerShell
 * invocation of a Scoop or git command text built by ScoopCommandHelper. MapFromCommandSequence
 * chooses the steps for the request's command type, and GenerateComponentCommand renders each step
 * for the request's component. A null request or an unhandled command type yields an empty list,
 * never null.
 */
namespace Scoop.Akka.Services;

using System.Collections.Generic;
using Scoop.Akka;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;

public class ScoopMapService : ICommandProviderService
{
    public IEnumerable<ComponentCommand>? MapFromCommandSequence(SelreDorCommand commandRequest)
    {
        var commands = new List<ComponentCommand>();

        if (commandRequest is null)
        {
            return commands;
        }

        switch (commandRequest.Command)
        {
            case CommandType.info:
                {
                    // The info request is a single step that exports the installed apps as JSON.
                    var commandGetInstalledApps = this.GenerateComponentCommand(commandRequest, ScoopCommand.GetInstalledApps);
                    commands.Add(commandGetInstalledApps);
                    break;
                }

            //SyncWithRepo
            case CommandType.syncMetadata:
                {
                    // The cache removal uses ComponentName even though this request syncs
                    // metadata.
                    var commandCacheRm = this.GenerateComponentCommand(commandRequest, ScoopCommand.CleanCache);
                    var commandScoopUpdate = this.GenerateComponentCommand(commandRequest, ScoopCommand.ScoopUpdate);
                    var commandSyncRepo = this.GenerateComponentCommand(commandRequest, ScoopCommand.SyncRepository);

                    // Steps are added in a different order than they are built, so the list runs
                    // cache removal, then the git sync of the metadata repository, then scoop
                    // update.
                    commands.Add(commandCacheRm);
                    commands.Add(commandSyncRepo);
                    commands.Add(commandScoopUpdate);
                    break;
                }

            //Acquire 
            case CommandType.install:
                {
                    var commandCacheRm = this.GenerateComponentCommand(commandRequest, ScoopCommand.CleanCache);
                    var commandScoopUpdate = this.GenerateComponentCommand(commandRequest, ScoopCommand.ScoopUpdate);
                    var commandInstall = this.GenerateComponentCommand(commandRequest, ScoopCommand.Install);

                    // The cache is cleared and Scoop updated before the install step is listed.
                    commands.Add(commandCacheRm);
                    commands.Add(commandScoopUpdate);
                    commands.Add(commandInstall);
                    break;
                }

            //Update
            case CommandType.update:
                {
                    var commandCacheRm = this.GenerateComponentCommand(commandRequest, ScoopCommand.CleanCache);
                    var commandScoopUpdate = this.GenerateComponentCommand(commandRequest, ScoopCommand.ScoopUpdate);
                    var commandUpdate = this.GenerateComponentCommand(commandRequest, ScoopCommand.Update);

                    // Same preparation as install: cache removal and scoop update come before the
                    // component update.
                    commands.Add(commandCacheRm);
                    commands.Add(commandScoopUpdate);
                    commands.Add(commandUpdate);
                    break;
                }

            //Release
            case CommandType.uninstall:
                {
                    var commandCacheRm = this.GenerateComponentCommand(commandRequest, ScoopCommand.CleanCache);
                    var commandScoopUninstall = this.GenerateComponentCommand(commandRequest, ScoopCommand.Uninstall);

                    // Uninstall lists only cache removal and the uninstall, with no scoop update
                    // step.
                    commands.Add(commandCacheRm);
                    commands.Add(commandScoopUninstall);
                    break;
                }

            default:
                break;
        }

        return commands;
    }

    /// <summary>
    /// Every step is wrapped as a powershell.exe call with the command text and the component name;
    /// an unhandled ScoopCommand leaves the command text empty.
    /// </summary>
    private ComponentCommand GenerateComponentCommand(SelreDorCommand commandRequest, ScoopCommand commandToTranslate)
    {
        var commandText = string.Empty;

        switch (commandToTranslate)
        {
            case ScoopCommand.GetInstalledApps:
                commandText = ScoopCommandHelper.GetInstalledApps();
                break;
            case ScoopCommand.CleanCache:
                commandText = ScoopCommandHelper.CleanCache(commandRequest.ComponentName);
                break;
            case ScoopCommand.ScoopUpdate:
                commandText = ScoopCommandHelper.ScoopUpdate();
                break;
            case ScoopCommand.SyncRepository:
                // If MetadataRepository is null, Quote passes it through and interpolation renders
                // it as empty, so git -C gets no path.
                commandText = ScoopCommandHelper.SyncRepository(commandRequest.MetadataRepository!);
                break;
            case ScoopCommand.Install:
                commandText = ScoopCommandHelper.InstallCommand(commandRequest.ComponentName);
                break;
            case ScoopCommand.Update:
                commandText = ScoopCommandHelper.UpdateCommand(commandRequest.ComponentName);
                break;
            case ScoopCommand.Uninstall:
                commandText = ScoopCommandHelper.UnInstallCommand(commandRequest.ComponentName);
                break;
            default:
                break;
        }

        return ComponentCommand.New(ScoopCommandHelper.PowerShellExec(), commandText, commandRequest.ComponentName);
    }
}
