/*
 * Windows registry store for EULA acceptance under a key path and value name taken from resources.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace SelreDor.UI.Pages.Index.Services.Platforms.Windows;

[SupportedOSPlatform("windows")]
[ExcludeFromCodeCoverage]
internal sealed class RegistryEulaAcceptanceService : IEulaAcceptanceService
{
    /// <summary>
    /// A missing key or value yields null, which counts as not accepted, as does any blank value.
    /// </summary>
    public bool IsEulaAccepted() =>
        !string.IsNullOrWhiteSpace(
            Registry.GetValue(Resource.SELREDOR_REGISTRY_PATH, Resource.EULA_ACCEPTANCE_VALUE_NAME, null)?.ToString());

    public Task AcceptEulaAsync(DateTimeOffset dateTime)
    {
        // The time is written as Unix seconds and stored with the String kind.
        Registry.SetValue(
            Resource.SELREDOR_REGISTRY_PATH,
            Resource.EULA_ACCEPTANCE_VALUE_NAME,
            dateTime.ToUnixTimeSeconds(),
            RegistryValueKind.String);

        // The registry write is synchronous, so the returned task is already complete.
        return Task.CompletedTask;
    }
}
