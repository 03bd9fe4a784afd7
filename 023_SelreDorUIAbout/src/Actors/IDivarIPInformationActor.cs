namespace SelreDor.UI.About.Actors;

/// <summary>
/// The actor registry's key for the DivarIPInformationActor.
/// </summary>
public interface IDivarIPInformationActor;
