/*
 * Holds a user name and password, each of which must be non-null and non-blank.
 */
using System.Text;

namespace SelreDor.UI.NetworkFolders.Domain.ValueObjects;

internal sealed record NetworkCredentials
{
	public string Username { get; }
	public string Password { get; }

	public NetworkCredentials(
		string username,
		string password)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(username);
		ArgumentException.ThrowIfNullOrWhiteSpace(password);
		Username = username;
		Password = password;
	}

	/// <summary>
	/// Replaces the record's generated member printing, so ToString shows the user name but masks
	/// the password as ***.
	/// </summary>
	private bool PrintMembers(StringBuilder builder)
	{
		builder.Append("Username = ");
		builder.Append(Username);
		builder.Append(", Password = ***");
		return true;
	}
}
