/*
 * Stores the current setup step, resets progress, and reports step changes through an event.
 */
namespace SelreDor.UI.Pages.SystemSetup.Services;

public interface ISystemSetupService
{
    ushort CurrentStep { get; }
    void SaveSetupCurrentStep(ushort step);
    void CleanProgress();

    event EventHandler<ushort> CurrentStepChanged;
}
