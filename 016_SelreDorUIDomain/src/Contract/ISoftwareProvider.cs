namespace SelreDor.UI.Domain.Contract
{
    /// <summary>
    /// The software packages the UI offers and the one being installed, kept across a restart.
    /// </summary>
    public interface ISoftwareProvider
    {
        void RequestSoftwarePackages();

        void CollectAvailablePackages();

        void InstallSoftwarePackage<T>(T package);

        void RequestInstallationInProgress();

        void RemovePendingInstallSoftwarePackage();

        T GetPendingInstallSoftwarePackage<T>();
    }
}
