/*
 * Wraps a network path string; the constructor rejects only null, empty or whitespace values.
 */
namespace SelreDor.UI.NetworkFolders.Domain.ValueObjects;

internal sealed record NetworkPath
{
	public string Value { get; }

	public NetworkPath(
		string value)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(value);
		Value = value;
	}
}
