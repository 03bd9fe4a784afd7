/*
 * Turns a list of installed packages into display entries and hands them to a notification child
 * actor. On each FilterInstalledSoftwarePackages message, the Ready handler calls Filter. Filter
 * first reloads every display-info file under the configured baseline path and maps each file's
 * text by asking a display-info actor. It then matches package names against those definitions,
 * their subcomponents and the whitelist. The caller's delegate decides visibility for matched and
 * whitelisted entries, unmatched ones are kept but hidden, and the list is sent as
 * PackagesInstalledMapped only when it is not empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.SoftwarePackages;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDisplayInfo;
using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using Ixdalin.Foundation.Collections.Generic;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors;

public sealed class FilterPackageActor : ReceiveActor
{
    public const string NAME = nameof(FilterPackageActor);

    private readonly IFileSystem _fileSystem;
    private readonly PackageDisplayInfoOptions _options;
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Bound on each blocking Ask made while mapping a display-info file; the constructor sets it
    /// to one minute.
    /// </summary>
    private readonly TimeSpan _timeout;
    private readonly IActorRef _notifyActor;
    /// <summary>
    /// Actor asked to map file content; may be null, in which case MapPackageDisplayInfo resolves
    /// the actor through SystemActors on every call.
    /// </summary>
    private readonly ICanTell _infoActor;

    /// <summary>
    /// One display row: the display name, the component name it was matched on, the installed
    /// version and whether the row is shown; Visible defaults to true.
    /// </summary>
    public sealed record SoftwarePackageInstalled(string PackageName, string ComponentName, string SoftwareVersion, bool Visible = true);
    /// <summary>
    /// Request for the Ready handler; Filter only sets each entry's Visible flag and never drops an
    /// entry.
    /// </summary>
    internal sealed record FilterInstalledSoftwarePackages(IEnumerable<PackageItem> Packages, Func<PackageItem, bool> Filter);

    public FilterPackageActor(PackageDisplayInfoOptions options,
                              INotificationActorFactory notifyActorFactory,
                              IFileSystem fileSystem,
                              ICanTell infoActor)
    {
        _fileSystem = fileSystem.ThrowIfNull();
        _options = options.ThrowIfNull();
        _infoActor = infoActor;
        _log = Context.GetLogger();
        // Every non-empty filter result is told to this actor.
        _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
        _timeout = TimeSpan.FromMinutes(1);
        // Registers the Ready handlers; any other message goes to Unhandled and is only logged at
        // debug level.
        Become(Ready);
    }

    /// <summary>
    /// The cast gives the null a type so Props.Create binds it to the infoActor parameter, which
    /// leaves the lookup to SystemActors.
    /// </summary>
    public static Props CreateProps(PackageDisplayInfoOptions options,
                                    INotificationActorFactory notifyActorFactory,
                                    IFileSystem fileSystem) =>
        Props.Create<FilterPackageActor>(options, notifyActorFactory, fileSystem, (ICanTell)null);

    public static Props CreateProps(PackageDisplayInfoOptions options,
                                    INotificationActorFactory notifyActorFactory,
                                    IFileSystem fileSystem,
                                    ICanTell infoActor) =>
        Props.Create<FilterPackageActor>(options, notifyActorFactory, fileSystem, infoActor);

    protected override void Unhandled(object message)
        => _log.Debug($"Message Unhandled {message.GetType().Name}");

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    void Ready()
    {
        Receive<FilterInstalledSoftwarePackages>(msg =>
        {
            _log.Info(nameof(FilterInstalledSoftwarePackages), string.Empty);

            // An empty input returns before any display-info file is read, so no notification is
            // sent.
            if (!msg.Packages.Any())
            {
                _log.Warning("No installed packages to filter");
                return;
            }

            _log.Debug("Started to filter Installed packages");
            var packages = Filter(msg.Packages, msg.Filter);

            // Also reached when no display-info file could be loaded, since Filter then returns an
            // empty list.
            if (0.Equals(packages.Count))
            {
                _log.Debug("No installed packages to display");
                return;
            }

            var notificationInfo = new PackagesInstalledMapped(packages);
            _notifyActor.Tell(notificationInfo);
        });
    }

    /// <summary>
    /// Builds one entry per input package in input order, except that subcomponent matches skip
    /// names already present. Lookup order: a top-level Component match, then the subcomponents of
    /// every definition, then the first whitelist prefix contained in the name, otherwise a hidden
    /// entry.
    /// </summary>
    List<SoftwarePackageInstalled> Filter(IEnumerable<PackageItem> packages, Func<PackageItem, bool> filter)
    {
        // Reloads and remaps all display-info files on every call, so edits to them take effect on
        // the next filter request.
        var packageDisplayInfos = GetPackageDisplayInfoRepresentations();
        List<SoftwarePackageInstalled> filteredPackages = new();

        if (!packageDisplayInfos.Any())
        {
            _log.Warning("No package display info in the repository");
            return filteredPackages;
        }

        foreach (var package in packages)
        {
            // Case-insensitive; when several definitions share a Component, the first one loaded
            // wins.
            var component = packageDisplayInfos.FirstOrDefault(p => p.Component.Equals(package.Name, StringComparison.OrdinalIgnoreCase));

            if (component is not null)
            {
                // The filter is given the display name with the installed version, not the raw
                // package name used in the other branches.
                filteredPackages.Add(new SoftwarePackageInstalled(component.Name,
                                                                  component.Component,
                                                                  package.Version,
                                                                  filter(new PackageItem(component.Name, package.Version))));
            }
            else
            {
                bool foundmatch = false;
                foreach (var q in packageDisplayInfos)
                {
                    var subComponent = q.SubComponents.FirstOrDefault(component => component.Component.Equals(package.Name, StringComparison.OrdinalIgnoreCase));
                    if (subComponent is not null)
                    {
                        // ComponentName of a subcomponent entry equals the package name ignoring
                        // case, so a name matched in several definitions, or repeated in the
                        // input, is added here only once.
                        if (!filteredPackages.Exists(filtered => filtered.ComponentName.Equals(package.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            filteredPackages.Add(new SoftwarePackageInstalled(subComponent.Name,
                                                                              subComponent.Component,
                                                                              package.Version,
                                                                              filter(package)));
                            // Stays false when every match was skipped as already present, so that
                            // package then falls through to the whitelist or hidden branch below
                            // and gets another entry.
                            foundmatch = true;
                        }
                    }
                }
                // Prefix matching is a case-sensitive substring test, and the first whitelist item
                // that matches supplies the rename.
                if (!foundmatch && _options.Whitelist.Any(w => package.Name.Contains(w.Prefix)))
                {
                    var whitelistItem = _options.Whitelist.First(w => package.Name.Contains(w.Prefix));

                    // Example: package "ab-core-ui" with Prefix "ab-core" and Rename "Core" gives
                    // the prefix "ab core", the name "ab core ui", then "Core ui".
                    var prefixWithMinus = whitelistItem.Prefix
                                                       .Replace("-", " ");
                    var nameRenamed = package.Name
                                             .Replace("-", " ")
                                             .Replace(prefixWithMinus, whitelistItem.Rename);

                    filteredPackages.Add(new SoftwarePackageInstalled(nameRenamed,
                                                                      package.Name,
                                                                      package.Version,
                                                                      filter(package)));
                }
                else
                {
                    // Packages matched by nothing are still listed with hyphens turned into
                    // spaces, but with Visible false and without calling the filter.
                    var prefixWithMinus = package.Name
                                                 .Replace("-", " ");
                    filteredPackages.Add(new SoftwarePackageInstalled(prefixWithMinus,
                                                                      package.Name,
                                                                      package.Version,
                                                                      false));
                }

            }
        }

        return filteredPackages;
    }

    IEnumerable<PackageDisplayInfoRepresentation> GetPackageDisplayInfoRepresentations()
    {
        // Recursive search for files whose name fits the configured Filename pattern; finding none
        // yields an empty list, so Filter returns nothing.
        var files = _fileSystem.Directory.EnumerateFiles(_options.BaselinePath, _options.Filename, SearchOption.AllDirectories);
        List<PackageDisplayInfoRepresentation> packageDisplayInfos = new();

        files.ForEach(file =>
        {
            var packageDisplayInfo = GetPackageDisplayInfoRepresentation(file);
            // Files that fail to map are skipped after a warning, so one bad file does not stop
            // the others.
            if (packageDisplayInfo is null) { return; }
            packageDisplayInfos.Add(packageDisplayInfo);
        });

        return packageDisplayInfos;
    }

    PackageDisplayInfoRepresentation GetPackageDisplayInfoRepresentation(string file)
    {
        var content = _fileSystem.File.ReadAllText(file);
        PackageDisplayInfoMapped LessComponentDisplayInfoMapped = MapPackageDisplayInfo(content);
        // The mapped event carries a result that holds either the parsed representation or an
        // error.
        if (LessComponentDisplayInfoMapped.Info.IsError)
        {
            _log.Warning($"Package Display Info <{file}> Corrupted: {LessComponentDisplayInfoMapped.Info.Error.Message}");
            return null;
        }
        return LessComponentDisplayInfoMapped.Info.Ok;
    }

    PackageDisplayInfoMapped MapPackageDisplayInfo(string content)
    {
        // Blocks this actor until the reply arrives; with no reply within _timeout the task faults
        // and the exception leaves the message handler. The file is read here but parsed by the
        // asked actor.
        var task = (_infoActor ?? SystemActors.PackageDisplayInfoActor(Context)).Ask<PackageDisplayInfoMapped>(new MapPackageDisplayInfo(content), _timeout);
        return task.GetAwaiter().GetResult();
    }
}
