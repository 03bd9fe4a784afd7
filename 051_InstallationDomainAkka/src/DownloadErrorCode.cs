/*
 * Defines four fixed download failure codes as static Enumeration instances, valued 1 to 4, each
 * named after its own field through nameof.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka;

public class DownloadErrorCode : Enumeration {
    public static readonly DownloadErrorCode INVALID_REQUEST = new DownloadErrorCode(1, nameof(INVALID_REQUEST));
    public static readonly DownloadErrorCode CONNECTION_FAILURE = new DownloadErrorCode(2, nameof(CONNECTION_FAILURE));
    public static readonly DownloadErrorCode TIMEOUT_FAILURE = new DownloadErrorCode(3, nameof(TIMEOUT_FAILURE));
    public static readonly DownloadErrorCode UNKNOWN_FAILURE = new DownloadErrorCode(4, nameof(UNKNOWN_FAILURE));

    /// <summary>
    /// Public and parameterless, unlike the private constructor that gives the four codes their
    /// value and name.
    /// </summary>
    public DownloadErrorCode()
        : base() { }

    private DownloadErrorCode(int value, string name)
        : base(value, name) { }
}
