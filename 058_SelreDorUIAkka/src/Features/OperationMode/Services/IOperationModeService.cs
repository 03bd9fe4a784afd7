/*
 * Requests, installs, resumes, reads, sets and persists the operation mode, and keeps a pending
 * InstallOperationModeCommand from InstallerActor that can be fetched or removed.
 */
using SelreDor.UI.Akka.Features.Installation.Actors;
using static SelreDor.UI.Domain.Enums;

namespace SelreDor.UI.Akka.Features.OperationMode.Services;

public interface IOperationModeService
{
    /// <summary>
    /// This is the only asynchronous member; callers can await the returned Task.
    /// </summary>
    Task RequestOperationModeAsync();
    void InstallOperationMode(InstallerActor.InstallOperationModeCommand installOperationMode);
    /// <summary>
    /// Uses the same InstallOperationModeCommand type that InstallOperationMode and
    /// ResumeOperationMode take.
    /// </summary>
    InstallerActor.InstallOperationModeCommand GetPendingInstallOperationMode();
    void RequestReboot();
    void PersistOperationMode(OperationModeStatus operationModeStatus);
    void SetOperationMode(OperationModeStatus operationModeStatus);
    OperationModeStatus GetOperationMode();
    void CollectAvailableOperationModesCall();
    void ResumeOperationMode(InstallerActor.InstallOperationModeCommand installOperationMode);
    void RemovePendingInstallOperationMode();
}
