using System;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Message to notify progress of an download (of a file).
/// </summary>
public class DownloadProgressed
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="DownloadProgressed" /> class.
    /// </summary>
    /// <param name="guid">The unique identifier.</param>
    /// <param name="progressPercentage">The progress percentage.</param>
    public DownloadProgressed(Guid guid, double progressPercentage)
	{
		// Guid matches the download it reports on. ProgressPercentage is stored without any range
		// check.
		Guid = guid;
		ProgressPercentage = progressPercentage;
	}

	/// <summary>Gets the unique identifier.</summary>
	public Guid Guid { get; }


	/// <summary>Gets the progress percentage.</summary>
	public double ProgressPercentage { get; }
}
