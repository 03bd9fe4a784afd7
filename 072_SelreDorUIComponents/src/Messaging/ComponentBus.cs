/*
 * Delivers messages to callbacks registered per message type, and runs each callback on the thread
 * pool. A single static lock guards the subscriber sets, so every bus instance serializes against
 * every other. Subscribe records the subscribing thread's culture, and later Publish calls apply
 * it to the publishing thread before dispatching.
 */
using System.Collections.Concurrent;
using System.Globalization;

namespace SelreDor.UI.Components.Messaging;

internal sealed class ComponentBus : IComponentBus
{
    /// <summary>
    /// Keys are message types; each set holds callbacks as object, and Publish casts them back to
    /// ComponentCallback&lt;T&gt;.
    /// </summary>
    private readonly ConcurrentDictionary<Type, HashSet<object>> _subscribers
        = new ConcurrentDictionary<Type, HashSet<object>>();

    private static readonly object _lock = new();
    private CultureInfo? _uiCulture;
    private CultureInfo? _culture;

    public void Publish<T>(T message) where T : IMessage
    {
        lock (_lock)
        {
            if (message is null)
                return;

            if (_uiCulture is not null)
            {
                Thread.CurrentThread.CurrentUICulture = _uiCulture;
                Thread.CurrentThread.CurrentCulture = _culture!;
            }

            if (!_subscribers.TryGetValue(typeof(T), out var callbacks))
                return;

            foreach (var subscriber in callbacks)
            {
                var callback = subscriber as ComponentCallback<T>;

                // Callbacks are not awaited, so Publish returns before they finish.
                Task.Run((() => callback?.Invoke(message)));
            }
        }
    }

    public void Subscribe<T>(ComponentCallback<T> callback) where T : IMessage
    {
        lock (_lock)
        {
            if (callback is null)
                return;

            _uiCulture = Thread.CurrentThread.CurrentUICulture;
            _culture = Thread.CurrentThread.CurrentCulture;
            // Removing first keeps one entry per callback; the nested lock is reentrant for the
            // same thread.
            Unsubscribe(callback);

            if (_subscribers.TryGetValue(typeof(T), out var callbacks))
            {
                callbacks.Add(callback);
                return;
            }

            _subscribers[typeof(T)] = new HashSet<object>() { callback };
        }
    }

    public void Unsubscribe<T>(ComponentCallback<T> callback) where T : IMessage
    {
        lock (_lock)
        {
            if (_subscribers.TryGetValue(typeof(T), out var callbacks))
            {
                if (callbacks.Remove(callback))
                    _subscribers[typeof(T)] = callbacks;
                // A type with no callbacks left loses its key, so Publish returns early for that
                // type.
                if (0.Equals(callbacks.Count))
                    _subscribers.TryRemove(typeof(T), out var _);
            }
        }
    }
}
