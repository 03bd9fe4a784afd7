/*
 * Starts installing a package from an SDK InstallPackage command, or mapping the current
 * installation.
 */
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
namespace SelreDor.UI.Akka.Features.Installation.Services
{
    public interface IInstallerActorService
    {
        void StartInstallingPackage(InstallPackage installPackage);
        void StartMapCurrentInstallation();
    }
}
