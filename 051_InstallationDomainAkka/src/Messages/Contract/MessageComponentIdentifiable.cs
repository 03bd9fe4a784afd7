/*
 * Adds a required component name to correlated message records; null, empty or whitespace names
 * all throw ArgumentNullException, so every instance has a non-blank ComponentName.
 */
using System;

namespace InstallationDomain.Akka.Messages.Contract;

public abstract record MessageComponentIdentifiable<T> : MessageIdentifiable<T>
{
    public MessageComponentIdentifiable(T correlationId, string componentName)
        : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(componentName, nameof(componentName));

        if (string.IsNullOrWhiteSpace(componentName))
            throw new ArgumentNullException(nameof(componentName));

        ComponentName = componentName;
    }

    public string ComponentName { get; }
}
