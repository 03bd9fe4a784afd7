/*
 * Runs the built UI as a separate dotnet process for each test, on the fixed address, with the
 * repository's stubs/bin folder first on PATH and a fresh WINDOWS_HOST directory, then checks what
 * it serves over plain HTTP. Each test retries its first request until Kestrel accepts
 * connections, and Dispose ends the process tree and removes the folders file the UI wrote.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace UI.Tests;

/// <summary>
/// Starts the web UI (071) from its project folder with the Windows stand-ins on PATH, as the README's command does.
/// </summary>
public sealed class WebUiTests : IDisposable
{
    private const string Url = "http://127.0.0.1:5379";
    private readonly Process _ui;
    // 057's network folders file (a fixed Windows path), which the UI writes into its working directory here.
    private readonly string _networkFolders;

    public WebUiTests()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Program.slnx"))) root = root.Parent!;
        // This is the parent of the output folder. For .../bin/Release/net10.0/ it gives Release,
        // so the UI's dll comes from the same build configuration as the tests.
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var project = Path.Combine(root.FullName, "071_SelreDorUI");
        // Path.Combine keeps the second path whole only when it is rooted. Off Windows the
        // drive-letter path is not rooted, so it becomes one oddly named file inside the project
        // folder.
        _networkFolders = Path.Combine(project, @"C:\ProgramData\Ixdalin\SelreDorService\NetworkFolders.json");
        var start = new ProcessStartInfo("dotnet",
            $"{Path.Combine(project, "bin", configuration, "net10.0", "SelreDor.UI.dll")} --urls {Url}")
        {
            WorkingDirectory = project,
            RedirectStandardOutput = true,
        };
        start.Environment["PATH"] = $"{Path.Combine(root.FullName, "stubs", "bin")}:{start.Environment["PATH"]}";
        start.Environment["WINDOWS_HOST"] = Directory.CreateTempSubdirectory("windows-host-").FullName;
        _ui = Process.Start(start)!;
        // Redirected output has to be drained, or the child can block once the pipe fills. The
        // handler discards every line.
        _ui.OutputDataReceived += (_, _) => { };
        _ui.BeginOutputReadLine();
    }

    [Fact]
    public async Task The_start_page_is_served_with_the_Blazor_app()
    {
        using var client = new HttpClient();
        var response = await GetOnceStartedAsync(client, "/");

        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("<title>SelreDor</title>", page);
        Assert.Contains("Blazor:", page);
    }

    [Fact]
    public async Task The_pages_load_Bootstrap_before_their_own_stylesheets()
    {
        using var client = new HttpClient();
        var page = await (await GetOnceStartedAsync(client, "/")).Content.ReadAsStringAsync();
        var first = Regex.Match(page, "<link rel=\"stylesheet\" href=\"([^\"]+)\"").Groups[1].Value;

        var stylesheet = await client.GetAsync(Url + "/" + first);

        Assert.Equal(System.Net.HttpStatusCode.OK, stylesheet.StatusCode);
        Assert.Contains(".d-none{display:none!important}", await stylesheet.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Only refused connections are retried while the host starts, up to 60 times one second apart.
    /// Any HTTP answer, even an error status, is returned at once.
    /// </summary>
    private static async Task<HttpResponseMessage> GetOnceStartedAsync(HttpClient client, string path)
    {
        for (var attempt = 0; attempt < 60; attempt++)
        {
            try { return await client.GetAsync(Url + path); }
            catch (HttpRequestException) { await Task.Delay(1000); }
        }
        throw new TimeoutException($"The UI did not answer {Url}{path}.");
    }

    public void Dispose()
    {
        // Killing the whole tree and waiting for its exit frees port 5379 before the next test
        // starts its own process.
        _ui.Kill(true);
        _ui.WaitForExit();
        _ui.Dispose();
        File.Delete(_networkFolders);
    }
}
