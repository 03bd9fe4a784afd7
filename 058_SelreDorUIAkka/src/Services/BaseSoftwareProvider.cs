/*
 * Shared implementation of the software provider contract: it forwards requests to actors and
 * keeps a record of a pending installation in the Windows registry. InstallSoftwarePackage writes
 * the package as JSON under a machine-wide key and then sends it to the installer actor.
 * GetPendingInstallSoftwarePackage reads that entry back, and RemovePendingInstallSoftwarePackage
 * deletes it. Subclasses supply only RequestSoftwarePackages.
 */
using Akka.Actor;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.Services;

abstract class BaseSoftwareProvider : SelreDor.UI.Domain.Contract.ISoftwareProvider
{
    private const string INSTALLING_SOFTWARE_PACKAGE_PATH =
        @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

    private const string INSTALLING_SOFTWARE_PACKAGE_VALUE = "InstallingSoftwarePackage";

    private readonly global::Akka.Actor.IActorRef _installerActor;
    private readonly global::Akka.Hosting.ActorRegistry _actorRegistry;

    protected BaseSoftwareProvider(
        global::Akka.Hosting.IRequiredActor<SelreDor.UI.Akka.Features.Installation.Actors.InstallerActor> installerActor,
        global::Akka.Hosting.ActorRegistry actorRegistry)
    {
        this._installerActor = installerActor.ActorRef;
        this._actorRegistry = actorRegistry;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void InstallSoftwarePackage<T>(T package)
    {
        // The key is opened writable; if it is absent nothing is recorded, but the package is
        // still sent to the installer below.
        using (var key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, true))
        {
            if (key is not null)
            {
                key.SetValue(INSTALLING_SOFTWARE_PACKAGE_VALUE, JsonConvert.SerializeObject(package));
            }
        }

        _installerActor.Tell(package);
    }

    /// <inheritdoc/>
    public abstract void RequestSoftwarePackages();

    public void CollectAvailablePackages()
    {
        try
        {
            // The scanner actor may not be registered, and the catch turns the request into a
            // no-op instead of an exception.
            this._actorRegistry.Get<
                    SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription.PackageScannerActor>()
                .Tell(new SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands.CollectAvailablePackages());
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            /* Intentionally left blank */
        }
    }

    public void RequestInstallationInProgress() => this._installerActor.Tell(
        new SelreDor.UI.Akka.Features.Installation.Messages.Commands.MapInstallationInProgress());

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void RemovePendingInstallSoftwarePackage()
    {
        using (var key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, true))
        {
            if (key is null)
            {
                return;
            }

            // Passing false means a missing value raises no error, so calling this twice does no
            // harm.
            key.DeleteValue(INSTALLING_SOFTWARE_PACKAGE_VALUE, false);
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public T GetPendingInstallSoftwarePackage<T>()
    {
        using (var key = Registry.LocalMachine.OpenSubKey(INSTALLING_SOFTWARE_PACKAGE_PATH, false))
        {
            try
            {
                // A missing key, a missing value or a value that is not a string all yield
                // default.
                string serializedValue = key?.GetValue(INSTALLING_SOFTWARE_PACKAGE_VALUE) as string;
                return serializedValue is null ? default : JsonConvert.DeserializeObject<T>(serializedValue);
            }
            catch
            {
                return default;
            }
        }
    }
}
