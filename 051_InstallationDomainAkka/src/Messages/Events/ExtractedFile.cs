using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     A wrapper for the extraction progress.
/// </summary>
public class ExtractedFile
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ExtractedFile" /> class.
    /// </summary>
    /// <param name="result">The result.</param>
    public ExtractedFile(ExtractionCompleted result)
	{
		// Each constructor sets exactly one case, so Info holds either a completion or a failure,
		// never both.
		Info = Result.Ok<ExtractionCompleted, ExtractionFailed>(result);
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ExtractedFile" /> class.
	/// </summary>
	/// <param name="error">The error.</param>
	public ExtractedFile(ExtractionFailed error)
	{
		// Failure case, keeping the ExtractionFailed with its file and error code.
		Info = Result.Error<ExtractionCompleted, ExtractionFailed>(error);
	}

	/// <summary>
	///     Gets the information.
	/// </summary>
	public Result<ExtractionCompleted, ExtractionFailed> Info { get; }
}
