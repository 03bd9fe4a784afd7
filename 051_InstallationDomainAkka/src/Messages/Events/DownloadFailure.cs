using System;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Represents failed download of file message.
/// </summary>
/// <remarks>
///     Guid identifies the call to DownloadFileAsString, so the receiver can match the <see cref="DownloadFailure" /> to
///     the initiated this.Actor.Tell(new DownloadFileAsString(guid, filePath, webRelativePath)).
/// </remarks>
public class DownloadFailure
{
    /// <summary>
    /// message and target are both strings, so swapping them still compiles. No range check is made
    /// on progressPercentage, which records how far the download got before failing.
    /// </summary>
    public DownloadFailure(Guid guid, double progressPercentage, string message, string target, DownloadErrorCode errorCode)
		{
			Guid = guid;
			ProgressPercentage = progressPercentage;
			Message = message;
			ErrorCode = errorCode;
			Target = target;
		}

	/// <summary>Gets the unique identifier.</summary>
	/// <value>The unique identifier.</value>
	public Guid Guid { get; }

	/// <summary>Gets the progress percentage.</summary>
	/// <value>The progress percentage.</value>
	public double ProgressPercentage { get; }

	/// <summary>Gets the message.</summary>
	/// <value>The message.</value>
	public string Message { get; }
	
	/// <summary>
	/// File which was tried to download.
	/// </summary>
	public string Target { get; }

	/// <summary>
	/// Specific error description with code and label.
	/// </summary>
	public DownloadErrorCode ErrorCode { get; }
}
