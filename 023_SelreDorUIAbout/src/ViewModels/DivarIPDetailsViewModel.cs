/*
 * A single view model holds the device details for the whole application. The constructor
 * subscribes to the component bus before it starts the actor, so the details event that is
 * published once is not missed. The handler copies the fields and raises PropertyChanged a single
 * time for all of them.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.About.Actors;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.ViewModels;

/// <summary>
/// One per application: it starts the DivarIPInformationActor (which the package scanner also asks)
/// and keeps the device details that actor publishes once.
/// </summary>
internal sealed class DivarIPDetailsViewModel : IDivarIPDetailsViewModel
{
    private readonly IComponentBus _bus;

    public DivarIPDetailsViewModel(ActorSystem actorSystem, IActorRegistry registry, IComponentBus bus)
    {
        _bus = bus;
        _bus.Subscribe<DivarIPDetailsObtainedEvent>(OnDetailsObtained);
        DivarIPInformationActor.Start(actorSystem, registry);
    }

    public string CommercialTypeNumber { get; private set; } = string.Empty;
    public string ComputerName { get; private set; } = string.Empty;
    public string FamilyName { get; private set; } = string.Empty;
    /// <summary>
    /// Holds the chassis type from the event, not an image.
    /// </summary>
    public string Icon { get; private set; } = string.Empty;
    public string SerialNumber { get; private set; } = string.Empty;

    public event EventHandler? PropertyChanged;

    private void OnDetailsObtained(DivarIPDetailsObtainedEvent details)
    {
        CommercialTypeNumber = details.CTN;
        ComputerName = details.HostName;
        FamilyName = details.FamilyName;
        Icon = details.ChassisType;
        SerialNumber = details.SerialNumber;
        // Raised once, after all five fields are set, so listeners never see a half-updated set.
        PropertyChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only unsubscribes from the bus; it does not stop the actor started in the constructor.
    /// </summary>
    public void Dispose() => _bus.Unsubscribe<DivarIPDetailsObtainedEvent>(OnDetailsObtained);
}
