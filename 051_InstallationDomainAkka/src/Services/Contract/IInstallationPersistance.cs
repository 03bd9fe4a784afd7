using System.Collections.Generic;
using InstallationDomain.Akka.DTO.Interface;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Services.Contract;

/// <summary>
/// Keeps the ongoing operation and the commands still to run across a reboot; written from InstallationPersistance
/// and its callers.
/// </summary>
public interface IInstallationPersistance
{
    void PersistOnGoingOperation(IOperationDetails operation);

    bool TryGetOnGoingOperationPersisted(out IOperationDetails operation, out bool fromRegistry);

    void CleanOnGoingOperationPersistance();

    void PersistRemainingCommandsToExecute(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands);

    bool TryGetRemainingCommandsToExecutePersisted(out SelreDorCommand mainCommand, out IEnumerable<SelreDorCommand> remainingCommands);

    void CleanRemainingCommandsToExecutePersistance();
}
