namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Result of an download.
/// </summary>
public class DownloadResult
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="DownloadResult"/> class.
    /// </summary>
    /// <param name="content">Content of the file downloaded.</param>
    public DownloadResult(string content)
	{
		// The whole file arrives as one string held in memory. Content is not null-checked.
		Content = content;
	}

	/// <summary>
	///     Gets the content.
	/// </summary>
	public string Content { get; }
}
