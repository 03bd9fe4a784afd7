/*
 * Serves byte arrays from memory over HTTP on the loopback address. The constructor picks a free
 * port, starts the listener and runs an accept loop that gives each request its own task. Add may
 * run while requests are being handled, so every read and write of the name map takes its lock.
 * Dispose cancels the shared token before stopping the listener, which both ends the accept loop
 * and releases any response held open on a /slow path.
 */
using System.Net;
using System.Net.Sockets;

namespace SelreDor.Downloader.Tests;

/// <summary>
/// A small HTTP server on 127.0.0.1 and a free port: /files/{name} serves the bytes added under that
/// name (GET and HEAD), /slow/{name} sends the first block of them and then holds the rest until
/// the server stops, anything else is 404.
/// </summary>
public sealed class FileServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Dictionary<string, byte[]> _files = new();
    private readonly CancellationTokenSource _stopping = new();
    private readonly Task _loop;

    public FileServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUrl = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _loop = Task.Run(ServeAsync);
    }

    public string BaseUrl { get; }

    public void Add(string name, byte[] content)
    {
        lock (_files) _files[name] = content;
    }

    private async Task ServeAsync()
    {
        while (!_stopping.IsCancellationRequested)
        {
            HttpListenerContext context;
            // Stopping the listener makes GetContextAsync throw. Only an exception that comes
            // after cancellation ends the loop quietly; any other one faults _loop.
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (_stopping.IsCancellationRequested)
            {
                return;
            }

            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            // Only a path of exactly two segments is looked up, by its second one: /files/a.bin
            // gives [files, a.bin], while /files/a/b or / leaves content null and gets 404.
            var segments = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
            byte[] content = null;
            if (segments.Length == 2)
                lock (_files) _files.TryGetValue(segments[1], out content);

            if (content is null || segments[0] is not ("files" or "slow"))
            {
                response.StatusCode = 404;
                return;
            }

            // The length is set before the HEAD check, so HEAD reports the same Content-Length as
            // GET; the finally then sends the headers with no body.
            response.ContentLength64 = content.Length;
            if (context.Request.HttpMethod == "HEAD")
                return;

            if (segments[0] == "files")
            {
                await response.OutputStream.WriteAsync(content);
                return;
            }

            // The slice needs at least 64 KiB of content; a shorter array throws here and the
            // catch closes the response. The flush pushes the block out before the wait, which
            // ends only when Dispose cancels the token.
            await response.OutputStream.WriteAsync(content.AsMemory(0, 64 * 1024));
            await response.OutputStream.FlushAsync();
            await Task.Delay(Timeout.Infinite, _stopping.Token);
        }
        catch (Exception)
        {
            // The client went away or the server is stopping.
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    public void Dispose()
    {
        // Cancelling first makes the accept loop's filter true by the time Stop makes
        // GetContextAsync throw. The timed wait covers the accept loop only, not the handler
        // tasks.
        _stopping.Cancel();
        _listener.Stop();
        _listener.Close();
        _loop.Wait(TimeSpan.FromSeconds(5));
    }
}
