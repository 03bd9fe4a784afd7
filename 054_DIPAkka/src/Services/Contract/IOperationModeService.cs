/*
 * Contract to read the current operation mode and set it by name.
 */
namespace DIP.Akka.Services.Contract;

public interface IOperationModeService
{
    void SetOperationMode(string name);

    string GetOperationMode();
}
