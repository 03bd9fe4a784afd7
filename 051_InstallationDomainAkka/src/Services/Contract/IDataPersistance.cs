/*
 * Declares a persistence contract for three kinds of in-progress installation state: the ongoing
 * operation, the commands still to execute, and the commands already executed. Each kind has a
 * save method, a Try-style read and a clean method, and CleanFolder clears a folder given by path.
 */
namespace InstallationDomain.Akka.Services.Contract;

public interface IDataPersistance
{
    void SaveOnGoingOperation(DTO.OperationDetails operation);

    /// <summary>
    /// Follows the Try pattern, where the return value tells whether an operation was found;
    /// fromRegistry is a second output flag.
    /// </summary>
    bool TryGetOnGoingOperation(out DTO.OperationDetails operation, out bool fromRegistry);

    void CleanOnGoingOperation();

    void SaveRemainingCommandsToExecute(Features.Installation.Messages.Commands.SelreDorCommand mainCommand, IEnumerable<Features.Installation.Messages.Commands.SelreDorCommand> remainingCommands);

    bool TryGetRemainingCommandsToExecute(out Features.Installation.Messages.Commands.SelreDorCommand mainCommand, out IEnumerable<Features.Installation.Messages.Commands.SelreDorCommand> remainingCommands);
    
    void CleanRemainingCommandsToExecute();
    
    /// <summary>
    /// Same main-command-plus-list shape as the remaining-commands pair, and the list parameter is
    /// also named remainingCommands here.
    /// </summary>
    void SaveExecutedCommands(Features.Installation.Messages.Commands.SelreDorCommand mainCommand, IEnumerable<Features.Installation.Messages.Commands.SelreDorCommand> remainingCommands);

    bool TryGetExecutedCommands(out Features.Installation.Messages.Commands.SelreDorCommand mainCommand, out IEnumerable<Features.Installation.Messages.Commands.SelreDorCommand> remainingCommands);

    void CleanExecutedCommands();

    void CleanFolder(string folder);
}
