/*
 * Outcome of a connection attempt, built only through Success or one of the two Failure factories.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record NetworkConnectionResult
{
	/// <summary>
	/// True only for Success(), since both Failure factories set Error.
	/// </summary>
	public bool Connected
		=> Error is null && ErrorCode is null;

	public ConnectionError? Error { get; }
	public int? ErrorCode{ get; }

	public static NetworkConnectionResult Success()
		=> new();

	public static NetworkConnectionResult Failure(ConnectionError error)
		=> new(error);

	public static NetworkConnectionResult Failure(int errorCode)
		=> new(errorCode);

	private NetworkConnectionResult(
		ConnectionError error)
		=> Error = error;

	/// <summary>
	/// A raw code also sets Error to UNKNOWN, so Failure(5) gives Error UNKNOWN, ErrorCode 5 and
	/// Connected false.
	/// </summary>
	private NetworkConnectionResult(
		int errorCode)
	{
		ErrorCode = errorCode;
		Error = ConnectionError.UNKNOWN;
	}

	private NetworkConnectionResult()
	{ }
}
