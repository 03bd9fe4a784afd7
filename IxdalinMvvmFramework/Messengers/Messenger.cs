using System;
using System.Collections.Generic;

namespace IxdalinMvvmFramework.Messengers
{
    /// <summary>
    /// Keeps, per message type, the actions registered to receive that type's messages.
    /// </summary>
    public class Messenger
    {
        private readonly Dictionary<MessageTypes, List<Delegate>> _registrations = new Dictionary<MessageTypes, List<Delegate>>();

        public void Register<T>(MessageTypes messageType, Action<T> action)
        {
            if (!_registrations.TryGetValue(messageType, out var actions))
            {
                actions = new List<Delegate>();
                _registrations.Add(messageType, actions);
            }

            actions.Add(action);
        }
    }
}
