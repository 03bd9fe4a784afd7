/*
 * Entry points for requesting package scans, package installation and the installed-package list.
 * Most methods look up an actor in the ActorRegistry and tell it a command. When the target actor
 * is not registered the lookup exception is swallowed, so the message is simply not sent. A
 * package to install is also saved as JSON in a registry value under HKLM;
 * GetPendingInstallSoftwarePackage reads it back and RemovePendingInstallSoftwarePackage clears
 * it.
 */
using System.Runtime.Versioning;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.Util.Internal;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Microsoft.Win32;
using Newtonsoft.Json;
using static SelreDor.UI.Akka.Extensions;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;
using SelreDor.UI.Akka.Services.Contract;
using Serilog;
using Log = Serilog.Log;

namespace SelreDor.UI.Akka.Services
{
    public class SoftwareProvider : ISoftwareProvider
    {
        /// <summary>
        /// Registry path and value name for the pending install record, shared by all three
        /// registry methods.
        /// </summary>
        private const string INSTALLING_SOFTWARE_PACKAGE_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
        private const string INSTALLING_SOFTWARE_PACKAGE_VALUE = "InstallingSoftwarePackage";
        private readonly ActorRegistry _actorRegistry;
        private readonly ActorSystem _actorSystem;
        private readonly ISelreDorUIAkkaActorFactory _selreDorUIAkkaActorFactory;
        private readonly INotificationActorFactory _notifyActorFactory;

        public SoftwareProvider(ActorRegistry actorRegistry, ActorSystem actorSystem, ISelreDorUIAkkaActorFactory selreDorUIAkkaActorFactory, INotificationActorFactory notifyActorFactory)
        {
            _actorRegistry = actorRegistry;
            _actorSystem = actorSystem;
            _selreDorUIAkkaActorFactory = selreDorUIAkkaActorFactory;
            _notifyActorFactory = notifyActorFactory;
        }

        [SupportedOSPlatform("windows")]
        public void InstallSoftwarePackage<T>(T package)
        {
            // The key is opened writable. If the key does not exist, OpenSubKey returns null and
            // nothing is written, but the package is still sent to the installer; the record is
            // written before that send.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, true))
            {
                key?.SetValue(INSTALLING_SOFTWARE_PACKAGE_VALUE, JsonConvert.SerializeObject(package));
            }
            try
            {
                // Get throws MissingActorRegistryEntryException when no InstallerActor is
                // registered, and the catch drops the request.
                _actorRegistry.Get<InstallerActor>().Tell(package);
            }
            catch (MissingActorRegistryEntryException)
            {
            }
        }

        public void CollectAvailablePackages()
        {
            try
            {
                // No reply is awaited; the command is only told to the scanner actor.
                var command = PackageScannerActor.CollectAvailablePackagesCommand.Create();
                _actorRegistry.Get<PackageScannerActor>().Tell(command);
            }
            catch (MissingActorRegistryEntryException)
            {
            }
        }

        public void RequestInstallationInProgress()
        {
            try
            {
                // Unlike the other methods, this one swallows any exception, not only a missing
                // registry entry.
                var command = InstallerActor.MapInstallationInProgressCommand.Create();
                _actorRegistry.Get<InstallerActor>().Tell(command);
            }
            catch (Exception)
            {
            }
        }

        public void RequestSoftwarePackages(
            Func<SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem, bool> filter)
        {
            try
            {
                // The Guid correlates request and reply, and the 30-second span travels inside the
                // command; Ask itself is given no explicit timeout.
                var command = new MapPackagesInstalled(Guid.NewGuid(), TimeSpan.FromSeconds(30));
                _actorRegistry.Get<PackagesInstalledMapper>().Ask<MappedPackagesInstalled>(command)
                    .ContinueWith(async (mappedPackagesInstalled) =>
                    {
                        var notifyActor = _notifyActorFactory.CreateActor("NotifyActor", _actorSystem);
                        var result = await mappedPackagesInstalled;
                        // A failed mapping is forwarded to the notify actor as a
                        // PackagesInstalledMapped carrying the error, and filtering is skipped.
                        if (!result.Outcome.IsOk)
                        {
                            Log.Warning($"Error on new set of installed packages: {result.Outcome.Error?.Message}");
                            var packagesInstalledMapped = new PackagesInstalledMapped(result.Outcome.Error);
                            notifyActor.Tell(packagesInstalledMapped);
                            return;
                        }

                        // An empty list is reported as an empty PackagesInstalledMapped instead of
                        // being filtered.
                        if (0.Equals(result.Outcome.Ok.Count))
                        {
                            Log.Warning("Installed packages empty");
                            var packagesInstalledMapped = new PackagesInstalledMapped(new List<Features.SoftwarePackages.Actors.FilterPackageActor.SoftwarePackageInstalled>());
                            notifyActor.Tell(packagesInstalledMapped);
                            return;
                        }

                        // A new filter actor is created for each request and gets name-and-version
                        // pairs plus the caller's filter predicate.
                        var filterPackageActor = _selreDorUIAkkaActorFactory.CreateActor("FilterPackageActor", _actorSystem);
                        var packagesInstalled = new List<Features.SoftwarePackages.DTOs.PackageItem>();

                        result.Outcome.Ok.ForEach(package =>
                        {
                            packagesInstalled.Add(
                                new Features.SoftwarePackages.DTOs.PackageItem(package.Name, package.Version));
                        });

                        filterPackageActor.Tell(
                            new Features.SoftwarePackages.Actors.FilterPackageActor.FilterInstalledSoftwarePackages(
                                packagesInstalled, filter));
                    });
            }
            catch (MissingActorRegistryEntryException)
            {
            }
        }

        [SupportedOSPlatform("windows")]
        public void RemovePendingInstallSoftwarePackage()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, true))
            {
                // Passing false makes DeleteValue not throw when the value is already gone; a
                // missing key is skipped by the null check.
                key?.DeleteValue(INSTALLING_SOFTWARE_PACKAGE_VALUE, false);
            }
        }

        [SupportedOSPlatform("windows")]
        public T? GetPendingInstallSoftwarePackage<T>()
        {
            // The key is opened read-only. A missing key or value, or JSON that fails to
            // deserialize to T, yields default(T).
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, false))
            {
                try
                {
                    var value = key?.GetValue(INSTALLING_SOFTWARE_PACKAGE_VALUE) as string;
                    return value == null ? default : JsonConvert.DeserializeObject<T>(value);
                }
                catch
                {
                    return default;
                }
            }
        }
    }
}
