/*
 * Holds one form field's value and the error text shown for it.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal sealed record FormItemViewModel<T>
{
    public T? Value { get; set; }
    public string? ErrorMessage { get; set; }
}
