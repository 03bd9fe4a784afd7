/*
 * Declares a publish and subscribe contract keyed by message type, plus the callback delegate that
 * subscribers register.
 */
using System.Collections.Concurrent;

namespace SelreDor.UI.Components.Messaging;

public delegate void ComponentCallback<in IMessage>(IMessage message);

public interface IComponentBus
{
    void Publish<T>(T message) where T : IMessage;

    void Subscribe<T>(ComponentCallback<T> callback) where T : IMessage;

    void Unsubscribe<T>(ComponentCallback<T> callback) where T : IMessage;
}
