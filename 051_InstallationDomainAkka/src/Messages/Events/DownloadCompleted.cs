using System;
using System.Net.Http;
using InstallationDomain.Akka.File;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Represents downloaded as file completed message.
/// </summary>
/// <remarks>
///     Guid identifies the call to DownloadFileAsString, so the receiver can match the <see cref="DownloadCompleted" /> to
///     the initiated this.Actor.Tell(new DownloadFileAsString(guid, filePath, webRelativePath)).
/// </remarks>
public class DownloadCompleted
{
    /// <summary>
    /// No null checks are made, and File and HttpContent are declared nullable, so receivers should
    /// test both. HttpContent is disposable, and this message never disposes it.
    /// </summary>
    public DownloadCompleted(Guid guid, IFile file, HttpContent httpContent)
		{
			Guid = guid;
			File = file;
			HttpContent = httpContent;
		}

	/// <summary>Gets the HTTP content.</summary> 
    public HttpContent? HttpContent { get; }

    /// <summary>Gets the unique identifier.</summary>
    /// <value>The unique identifier.</value>
    public Guid Guid { get; }

    /// <summary>
    ///     Gets the file.
    /// </summary>
    public IFile? File { get; }
}
