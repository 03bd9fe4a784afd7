using System;

namespace SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

/// <summary>Immutable Windows drive letter (single alphabetic character).</summary>
public sealed record DriveLetter
{
    /// <summary>Initialises a new <see cref="DriveLetter"/>.</summary>
    /// <param name="value">Drive letter string — must be a single character.</param>
    /// <exception cref="ArgumentException">
    /// Thrown when <paramref name="value"/> is null, empty, or longer than one character.
    /// </exception>
    public DriveLetter(string value)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(value);

        // The whitespace check above guarantees at least one character, so this leaves exactly
        // one. Case is kept as given.
        if (value.Length > 1)
            throw new ArgumentException(
                "Drive letter must be a single character.", nameof(value));

        Value = value;
    }

    /// <summary>Initialises a new <see cref="DriveLetter"/> from a single character.</summary>
    public DriveLetter(char value) : this(value.ToString()) { }

    /// <summary>Gets the drive letter string.</summary>
    public string Value { get; }
}
