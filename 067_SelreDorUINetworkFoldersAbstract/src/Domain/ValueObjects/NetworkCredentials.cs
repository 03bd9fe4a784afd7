using System;

namespace SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

/// <summary>Immutable username/password pair for UNC credential authentication.</summary>
public sealed record NetworkCredentials
{
    /// <summary>Initialises new <see cref="NetworkCredentials"/>.</summary>
    /// <param name="username">Windows account name for the share.</param>
    /// <param name="password">Password for the account.</param>
    /// <exception cref="ArgumentException">
    /// Thrown when <paramref name="username"/> or <paramref name="password"/> is null or whitespace.
    /// </exception>
    public NetworkCredentials(string username, string password)
    {
        // Both values are checked before either is assigned, so no instance can hold a blank
        // username or password, including a whitespace-only password.
        ArgumentException.ThrowIfNullOrWhiteSpace(username);
        ArgumentException.ThrowIfNullOrWhiteSpace(password);

        // The record-generated ToString and equality include Password.
        Username = username;
        Password = password;
    }

    /// <summary>Gets the account username.</summary>
    public string Username { get; }

    /// <summary>Gets the account password.</summary>
    public string Password { get; }
}
