using InstallationDomain.Akka.File;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Extraction failed result.
/// </summary>
public class ExtractionFailed
{
    /// <summary>
    /// ErrorCode is the only failure detail: no exception or message is carried. Neither argument
    /// is null-checked.
    /// </summary>
    public ExtractionFailed(IFile file, ExtractionErrorCode errorCode)
		{
			File = file;
			ErrorCode = errorCode;
		}

	/// <summary>
	/// The file related to this event.
	/// </summary>
	public IFile File { get; }

	/// <summary>
	/// The error code.
	/// </summary>
	public ExtractionErrorCode ErrorCode { get; }
}
