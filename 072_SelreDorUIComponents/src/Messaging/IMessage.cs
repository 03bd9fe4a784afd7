namespace SelreDor.UI.Components.Messaging;

/// <summary>
/// Marks a type as a message that IComponentBus routes to its subscribers.
/// </summary>
public interface IMessage
{
}
