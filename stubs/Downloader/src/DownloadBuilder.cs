// Stand-in for the "Downloader" NuGet package (not served here): the fluent builder that
// 004_SelreDorDownloader's HttpFileDownloader calls, with only the members it calls.
namespace Downloader;

public class DownloadBuilder
{
    private string _url;
    private string _directory;
    private string _fileName;

    public static DownloadBuilder New() => new DownloadBuilder();

    public DownloadBuilder WithUrl(string url)
    {
        _url = url;
        return this;
    }

    public DownloadBuilder WithDirectory(string directory)
    {
        _directory = directory;
        return this;
    }

    /// <summary>
    /// Without a file name the last segment of the URL is used.
    /// </summary>
    public DownloadBuilder WithFileName(string fileName)
    {
        _fileName = fileName;
        return this;
    }

    public IDownload Build()
    {
        ArgumentException.ThrowIfNullOrEmpty(_url);
        ArgumentException.ThrowIfNullOrEmpty(_directory);

        var fileName = string.IsNullOrEmpty(_fileName)
            ? Path.GetFileName(new Uri(_url).LocalPath)
            : _fileName;

        return new HttpDownload(new Uri(_url), Path.Combine(_directory, fileName));
    }
}
