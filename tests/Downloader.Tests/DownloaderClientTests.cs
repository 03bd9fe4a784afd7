/*
 * Hosts the downloader in a generic host shared by all tests of the class. The Akka system is
 * registered through AddAkka, the downloader actors and services are configured, and the host
 * exposes its IDownloaderClient beside a FileServer. Each test downloads from the server's files
 * or slow paths, or copies a local file, into a per-test temporary directory. Progress callbacks
 * are collected in a queue, and the finished callback completes a TaskCompletionSource. The
 * finished event's Exception is null on success and holds the error otherwise.
 */
using System.Collections.Concurrent;
using Akka.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Downloader.Client.Contract;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Downloader.Configuration;

namespace SelreDor.Downloader.Tests;

/// <summary>
/// The downloader as the UI's Startup wires it: the manager actor registered from WithActors, the
/// services from ConfigureDownloaderServices, and every call through IDownloaderClient.
/// </summary>
public sealed class DownloaderHost : IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync, which xUnit runs before any test of the class receives the fixture.
    /// </summary>
    private IHost _host;

    public FileServer Server { get; } = new();
    public IDownloaderClient Client { get; private set; }

    public async Task InitializeAsync()
    {
        _host = new HostBuilder()
            .ConfigureServices(services =>
            {
                // The actor system is named SystemManagementUI, and the downloader actors are
                // added to the actor registry as the system starts.
                services.AddAkka("SystemManagementUI", (builder, provider) =>
                    builder.WithActors((system, registry, resolver) =>
                        DependencyInjection.ConfigureDownloaderActors(registry, system)));
                DependencyInjection.ConfigureDownloaderServices(services);
            })
            .Build();
        // The Akka system starts with the host, so the client is resolved only after StartAsync
        // completes.
        await _host.StartAsync();
        Client = _host.Services.GetRequiredService<IDownloaderClient>();
    }

    public async Task DisposeAsync()
    {
        // Stopping before disposing lets the host shut the actor system down; the file server is
        // disposed last.
        await _host.StopAsync();
        _host.Dispose();
        Server.Dispose();
    }
}

/// <summary>
/// One DownloaderHost is shared through IClassFixture. Each test instance gets its own work
/// directory under the temp path, which Dispose deletes recursively.
/// </summary>
public sealed class DownloaderClientTests : IClassFixture<DownloaderHost>, IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    private readonly DownloaderHost _host;
    private readonly DirectoryInfo _workDir =
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "downloader-tests-" + Guid.NewGuid().ToString("N")));

    public DownloaderClientTests(DownloaderHost host) => _host = host;

    public void Dispose() => _workDir.Delete(true);

    private static byte[] RandomBytes(int length)
    {
        var bytes = new byte[length];
        Random.Shared.NextBytes(bytes);
        return bytes;
    }

    private async Task<(DownloadFinished Finished, List<DownloadProgressChanged> Progress)> DownloadAsync(
        Guid requestId, string source, DirectoryInfo destination, Action<DownloadProgressChanged> onProgress = null)
    {
        var progress = new ConcurrentQueue<DownloadProgressChanged>();
        // RunContinuationsAsynchronously keeps the awaiting test from resuming on the downloader's
        // callback thread.
        var finished = new TaskCompletionSource<DownloadFinished>(TaskCreationOptions.RunContinuationsAsynchronously);

        // The progress callback records every event and forwards it to the optional hook. The
        // finished callback completes the task, and any later TrySetResult is ignored.
        _host.Client.DownloadFile(requestId, DownloadSource.Create(source), destination,
            args =>
            {
                progress.Enqueue(args);
                onProgress?.Invoke(args);
            },
            args => finished.TrySetResult(args));

        // If no finished event arrives within 30 seconds, WaitAsync throws TimeoutException. The
        // progress snapshot is taken only after completion.
        return (await finished.Task.WaitAsync(Wait), progress.ToList());
    }

    [Fact]
    public async Task A_file_served_over_http_arrives_whole_with_progress()
    {
        // 3 MiB of random bytes, so every progress event should report 3 as TotalSizeInMB and the
        // last one 100 percent.
        var content = RandomBytes(3 * 1024 * 1024);
        _host.Server.Add("artifact.bin", content);
        var destination = new DirectoryInfo(Path.Combine(_workDir.FullName, "http"));

        var (finished, progress) = await DownloadAsync(Guid.NewGuid(), _host.Server.BaseUrl + "files/artifact.bin", destination);

        Assert.Null(finished.Exception);
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(destination.FullName, "artifact.bin")));
        Assert.NotEmpty(progress);
        Assert.Equal(100d, progress[^1].Percentage);
        Assert.All(progress, p => Assert.Equal(3f, p.TotalSizeInMB));
    }

    [Fact]
    public async Task The_size_of_an_http_file_comes_from_a_head_request()
    {
        // 1536 KiB is 1.5 MiB, the size expected from the HEAD request.
        _host.Server.Add("sized.bin", new byte[1536 * 1024]);

        var size = await _host.Client.GetFileSizeInMBAsync(DownloadSource.Create(_host.Server.BaseUrl + "files/sized.bin"));

        Assert.Equal(1.5f, size);
    }

    [Fact]
    public async Task A_missing_http_file_is_reported_as_an_error()
    {
        var (finished, _) = await DownloadAsync(Guid.NewGuid(), _host.Server.BaseUrl + "files/missing.bin", _workDir);

        Assert.IsType<HttpRequestException>(finished.Exception);
    }

    [Fact]
    public async Task A_local_file_is_copied()
    {
        // 2 MiB plus 512 KiB is 2.5 MiB, the TotalSizeInMB asserted below. The nested destination
        // does not exist beforehand.
        var content = RandomBytes(2 * 1024 * 1024 + 512 * 1024);
        var sourcePath = Path.Combine(_workDir.FullName, "local.bin");
        File.WriteAllBytes(sourcePath, content);
        var destination = new DirectoryInfo(Path.Combine(_workDir.FullName, "copy", "nested"));

        var (finished, progress) = await DownloadAsync(Guid.NewGuid(), sourcePath, destination);

        Assert.Null(finished.Exception);
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(destination.FullName, "local.bin")));
        Assert.Equal(100d, progress[^1].Percentage);
        Assert.Equal(2.5f, progress[^1].TotalSizeInMB);
    }

    [Fact]
    public async Task A_cancelled_download_reports_cancellation()
    {
        // Served from the slow path so the download is still running when the first progress event
        // triggers Cancel.
        _host.Server.Add("large.bin", new byte[8 * 1024 * 1024]);
        var requestId = Guid.NewGuid();
        var cancelled = 0;

        var (finished, _) = await DownloadAsync(requestId, _host.Server.BaseUrl + "slow/large.bin", _workDir,
            _ =>
            {
                // Interlocked.Exchange ensures that Cancel is called only once, even if progress
                // events arrive on several threads.
                if (Interlocked.Exchange(ref cancelled, 1) == 0)
                    _host.Client.Cancel(requestId);
            });

        // IsAssignableFrom accepts OperationCanceledException or any subtype, such as
        // TaskCanceledException.
        Assert.IsAssignableFrom<OperationCanceledException>(finished.Exception);
    }
}
