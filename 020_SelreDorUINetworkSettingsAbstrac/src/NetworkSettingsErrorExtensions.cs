namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

/// <summary>
/// Extension methods for <see cref="NetworkSettingsError"/>.
/// </summary>
public static class NetworkSettingsErrorExtensions
{
    /// <summary>
    /// Determines whether the specified error exists in the <paramref name="errors"/> collection.
    /// </summary>
    /// <param name="error">The error to check.</param>
    /// <param name="errors">An enumerable list of errors.</param>
    /// <returns><c>true</c> if the error exists in the collection; otherwise, <c>false</c>.</returns>
    public static bool IsIn(this NetworkSettingsError error, IEnumerable<NetworkSettingsError> errors)
        => errors.Contains(error);

    /// <summary>
    /// Determines whether the specified list of errors has an unknown error.
    /// </summary>
    /// <param name="errors">An enumerable list of errors.</param>
    /// <param name="error">The first unknown error found in the collection; otherwise, <c>null</c> if not found.</param>
    /// <returns><c>true</c> if the collection has an unknown error; otherwise, <c>false</c>.</returns>
    public static bool HasUnknown(this IEnumerable<NetworkSettingsError> errors, out NetworkSettingsError? error)
    {
        // Only errors built by UNKNOWN carry an ErrorCode, so this finds the first of those. An
        // empty collection, or one with only known errors, gives null.
        error = errors.FirstOrDefault(static x => x is { ErrorCode: not null, Value: not 6, Description: not null });
        // False exactly when no such error was found.
        return error is not null;
    }
}
