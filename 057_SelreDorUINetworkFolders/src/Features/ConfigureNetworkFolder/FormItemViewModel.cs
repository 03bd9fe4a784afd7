/*
 * Holds one form field's value and its validation error.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record FormItemViewModel<T>
{
	public T?      Value        { get; set; }
	public string? ErrorMessage { get; set; }
}
