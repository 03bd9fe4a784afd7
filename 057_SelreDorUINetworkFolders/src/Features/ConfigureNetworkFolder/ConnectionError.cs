/*
 * Defines a fixed set of connection errors, each pairing a numeric value with a readable
 * description. The constructor is private, so callers choose from these static instances instead
 * of building their own.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record ConnectionError
{
	/// <summary>
	/// NetworkConnectionResult also assigns this when it is built from a raw error code.
	/// </summary>
	public static ConnectionError UNKNOWN = new(1, "Unknown error.");
	public static ConnectionError INVALID_PATH = new(2, "Path is invalid.");
	public static ConnectionError INVALID_CREDENTIALS = new(3, "The user name or password is incorrect.");
	public static ConnectionError MULTIPLE_CONNECTIONS = new(5, "Multiple connections to a server or shared resource by the same user, using more than one user name, are not allowed. ");
	public static ConnectionError ACCESS_DENIED = new(6, "User is not allowed to access the resource.");

	public int Value { get; }
	public string Description { get; }

	private ConnectionError(
		int value,
		string description)
	{
		Value = value;
		Description = description;
	}
}
