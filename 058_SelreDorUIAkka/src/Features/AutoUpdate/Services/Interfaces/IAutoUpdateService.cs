/*
 * Gets the latest versions for a configuration string as an AutoUpdater FinishEvent, in blocking
 * and task-based forms.
 */
namespace SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces
{
    /// <summary>
    /// IAutoUpdateService interface.
    /// </summary>
    public interface IAutoUpdateService
    {
        Actors.AutoUpdater.FinishEvent GetLatestVersions(string configuration);
        System.Threading.Tasks.Task<Actors.AutoUpdater.FinishEvent> GetLatestVersionsAsync(string configuration);
    }
}
