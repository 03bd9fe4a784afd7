using System;
using InstallationDomain.Akka.File;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Message that an extraction has completed.
/// </summary>
public record ExtractionCompleted
{
    // extracted data might be streamed so contetn as being passed via this message is not feasable
    public ExtractionCompleted(IFile File, Guid Guid, string ExtractionPathDirectory)
	{
		// Carries the file and the target directory rather than extracted data. Guid lets the
		// receiver match the extraction. No argument is null-checked.
		this.File = File;
		this.Guid = Guid;
		this.ExtractionPathDirectory = ExtractionPathDirectory;
	}

	/// <summary>
	///     Gets the extracted file.
	/// </summary>
	public IFile File { get; init; }

	/// <summary>
	///     Gets the unique identifier.
	/// </summary>
	public Guid Guid { get; init; }

	/// <summary>
	///     Gets the directory the file was extracted to.
	/// </summary>
	public string ExtractionPathDirectory { get; init; }

	/// <summary>
	/// Out order matches the constructor's parameter order.
	/// </summary>
	public void Deconstruct(out IFile File, out Guid Guid, out string ExtractionPathDirectory)
	{
		File = this.File;
		Guid = this.Guid;
		ExtractionPathDirectory = this.ExtractionPathDirectory;
	}
}
