/*
 * Wraps a drive letter; the constructor rejects null, blank or multi-character strings, so each
 * instance holds one non-blank character.
 */
namespace SelreDor.UI.NetworkFolders.Domain.ValueObjects;

internal sealed record DriveLetter
{
	public string Value { get; }

	public DriveLetter(
		string value)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(value);
		if(value.Length > 1)
			throw new ArgumentException("Drive letter must be a single character.", nameof(value));
		Value = value;
	}
}
