/*
 * Holds one chosen software version and turns it into an operation-mode item, an installer command
 * or a license-confirmation model. Instances usually come from a package view model through the
 * implicit conversion. The location and priority fields outside the constructor are filled by
 * chained setters that change and return the same instance. RootDirectory stays null unless
 * SetRootDirectory is called, because the conversion never sets it.
 */
using static SelreDor.UI.Akka.DTOs;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.ViewModels.Package;

namespace SelreDor.UI.Shared;

public sealed record SelectedSoftwareViewModel(
    string Name,
    string DisplayName,
    string Version,
    TimeSpan Timeout,
    TimeSpan DisplayTimeout,
    string MetadataFileName,
    string FullPath,
    string License,
    HashSet<string> Packages)
{
    public string RootDirectory { get; private set; }
    public string Directory { get; private set; }
    public string RemoteUrl { get; private set; }
    public int Priority { get; private set; }

    /// <summary>
    /// Every version-specific field is read from the package's selected version. If
    /// GetVersionSelectedToInstall returns null, those fields become null and Priority becomes 0.
    /// The package's Timeout fills both timeout slots, and Packages starts as an empty set.
    /// </summary>
    public static implicit operator SelectedSoftwareViewModel(SoftwarePackageViewModel package)
    {
        // A null package converts to null instead of throwing.
        if (package is null) return null;

        return new SelectedSoftwareViewModel(
                package.ComponentName,
                package.PackageName,
                package.VersionSelectedToInstall,
                package.Timeout,
                package.Timeout,
                package.GetVersionSelectedToInstall()?.MetadataFilePath,
                package.GetVersionSelectedToInstall()?.FullPath,
                package.GetVersionSelectedToInstall()?.License,
                new()
            )
            .SetDirectory(package.GetVersionSelectedToInstall()?.Directory)
            .SetRemoteUrl(package.GetVersionSelectedToInstall()?.RemoteUrl)
            .SetPriority(package.GetVersionSelectedToInstall()?.Priority ?? default);
    }

    public SelectedSoftwareViewModel SetRootDirectory(string rootDirectory)
    {
        RootDirectory = rootDirectory;

        return this;
    }
    public SelectedSoftwareViewModel SetDirectory(string directory)
    {
        Directory = directory;

        return this;
    }
    public SelectedSoftwareViewModel SetRemoteUrl(string remoteUrl)
    {
        RemoteUrl = remoteUrl;

        return this;
    }
    public SelectedSoftwareViewModel SetPriority(int priority)
    {
        Priority = priority;

        return this;
    }

    /// <summary>
    /// Passes an empty collection in the slot after Packages. RootDirectory is null here unless
    /// SetRootDirectory ran first.
    /// </summary>
    public OperationModeItem ToOperationModeItem() =>
        OperationModeItem.Create(Name, DisplayName, Version, Timeout, DisplayTimeout, MetadataFileName, FullPath, RootDirectory, Directory, License, Packages, [], RemoteUrl, Priority);

    public InstallerActor.InstallSoftwarePackageCommand ToInstallSoftwarePackage()
    {
        // DisplayName comes before Name here, the reverse of OperationModeItem.Create. Packages
        // and RootDirectory are not passed on.
        var package = PackageInstaller.Create(DisplayName, Name, Version, MetadataFileName, Timeout, FullPath, Directory, License, [], RemoteUrl, Priority);

        return InstallerActor.InstallSoftwarePackageCommand.Create(package);
    }

    public ConfirmationLicenseViewModel ToConfirmationLicenseViewModel()
    {
        // A non-empty RemoteUrl picks the overload that carries it. A null or empty RemoteUrl uses
        // the three-argument form.
        if (!string.IsNullOrEmpty(RemoteUrl)) return ConfirmationLicenseViewModel.Create(DisplayName, Version, License, RemoteUrl);

        return ConfirmationLicenseViewModel.Create(DisplayName, Version, License);
    }
}
