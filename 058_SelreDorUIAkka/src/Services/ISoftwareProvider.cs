/*
 * Requests software packages through a PackageItem filter, collects available ones, and installs
 * packages, keeping a pending install that callers read back as T.
 */
using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

namespace SelreDor.UI.Akka.Services;

public interface ISoftwareProvider
{
    void RequestSoftwarePackages(Func<PackageItem, bool> filter);
    void CollectAvailablePackages();
    void InstallSoftwarePackage<T>(T package);
    void RequestInstallationInProgress();
    void RemovePendingInstallSoftwarePackage();
    T GetPendingInstallSoftwarePackage<T>();
}
