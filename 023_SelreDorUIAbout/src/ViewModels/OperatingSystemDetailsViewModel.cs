/*
 * Subscribes to OperatingSystemDetailsObtained on the component bus, then starts the
 * OperatingSystemActor. Each published message overwrites the display strings and raises
 * PropertyChanged. Subscribing before the start means a message published as soon as the actor
 * runs already finds a handler. Dispose removes the subscription.
 */
using Akka.Actor;
using SelreDor.UI.About.Actors;
using SelreDor.UI.About.Services;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.ViewModels;

/// <summary>
/// Starts an OperatingSystemActor and shows the operating-system details it publishes.
/// </summary>
internal sealed class OperatingSystemDetailsViewModel : IOperatingSystemDetailsViewModel
{
    private readonly IComponentBus _bus;

    public OperatingSystemDetailsViewModel(ActorSystem actorSystem, IOperativeSystemService operativeSystemService, IComponentBus bus)
    {
        _bus = bus;
        OperativeSystem = operativeSystemService.Names;
        _bus.Subscribe<OperatingSystemDetailsObtained>(OnDetailsObtained);
        OperatingSystemActor.Start(actorSystem);
    }

    public IEnumerable<string> OperativeSystem { get; }
    public string Edition { get; private set; } = string.Empty;
    public string Version { get; private set; } = string.Empty;
    public string BuildNumber { get; private set; } = string.Empty;
    public string InstallDate { get; private set; } = string.Empty;

    public event EventHandler? PropertyChanged;

    private void OnDetailsObtained(OperatingSystemDetailsObtained details)
    {
        Edition = details.Name;
        Version = details.Version;
        // Joins build number and patch level with a dot, e.g. build 19045 and patch 3693 give
        // "19045.3693".
        BuildNumber = $"{details.BuildNumber}.{details.PatchLevel}";
        // "d" is the short date pattern of the current UI culture.
        InstallDate = details.InstallDate.ToString("d", System.Globalization.CultureInfo.CurrentUICulture);
        PropertyChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose() => _bus.Unsubscribe<OperatingSystemDetailsObtained>(OnDetailsObtained);
}
