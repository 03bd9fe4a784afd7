/*
 * Contract for managing operation modes. It covers requesting, setting, getting and persisting the
 * current OperationModeStatus, and starting or resuming an install operation mode. It also covers
 * reading and removing the one pending install, collecting the available modes and requesting a
 * reboot.
 */
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;

namespace SelreDor.UI.Akka.Features.OperationMode.Services.Contract
{
    public interface IOperationModeService
    {
        void RequestOperationMode();

        void InstallOperationMode(InstallOperationMode operationMode);

        InstallOperationMode GetPendingInstallOperationMode();

        void RequestReboot();

        void PersistOperationMode(OperationModeStatus operationModeStatus);

        void SetOperationMode(OperationModeStatus name);

        OperationModeStatus GetOperationMode();

        void CollectAvailableOperationModes();

        void ResumeOperationMode(InstallOperationMode installOperationMode);

        void RemovePendingInstallOperationMode();
    }
}
