using System;

namespace SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

/// <summary>Immutable UNC network share path (e.g. <c>\\host\share</c>).</summary>
public sealed record NetworkPath
{
    /// <summary>Initialises a new <see cref="NetworkPath"/>.</summary>
    /// <param name="value">UNC path string.</param>
    /// <exception cref="ArgumentException">Thrown when <paramref name="value"/> is null or whitespace.</exception>
    public NetworkPath(string value)
    {
        // Only null, empty or whitespace input is rejected. The value is stored exactly as given,
        // without trimming.
        ArgumentException.ThrowIfNullOrWhiteSpace(value);
        Value = value;
    }

    /// <summary>Gets the UNC path string.</summary>
    public string Value { get; }
}
