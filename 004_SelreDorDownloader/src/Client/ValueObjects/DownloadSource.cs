/*
 * Wraps a source string and picks its kind by prefix: a value starting with "http", in any letter
 * case, becomes an HttpSource, and anything else becomes a DirectoryFolderSource.
 */
namespace SelreDor.Downloader.Client.ValueObjects;

public abstract record DownloadSource
{
    public string Value { get; private set; }

    /// <summary>
    /// A null value throws, because StartsWith is called on it.
    /// </summary>
    public static DownloadSource Create(string value)
        => value.StartsWith("http", StringComparison.OrdinalIgnoreCase) 
        ? new HttpSource(value) 
        : new DirectoryFolderSource(value);

    internal sealed record HttpSource : DownloadSource
    {
        public HttpSource(string value)
        {
            Value = value;
        }
    }

    internal sealed record DirectoryFolderSource : DownloadSource
    {
        public DirectoryFolderSource(string value)
        {
            Value = value;
        }
    }

    protected DownloadSource()
    {
        Value = string.Empty;
    }
}
