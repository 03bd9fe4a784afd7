using System.Diagnostics;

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
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var project = Path.Combine(root.FullName, "071_SelreDorUI");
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
        _ui.OutputDataReceived += (_, _) => { };
        _ui.BeginOutputReadLine();
    }

    [Fact]
    public async Task The_start_page_is_served_with_the_Blazor_app()
    {
        using var client = new HttpClient();
        HttpResponseMessage? response = null;
        for (var attempt = 0; response is null && attempt < 60; attempt++)
        {
            try { response = await client.GetAsync(Url + "/"); }
            catch (HttpRequestException) { await Task.Delay(1000); }
        }

        Assert.NotNull(response);
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("<title>SelreDor</title>", page);
        Assert.Contains("Blazor:", page);
    }

    public void Dispose()
    {
        _ui.Kill(true);
        _ui.WaitForExit();
        _ui.Dispose();
        File.Delete(_networkFolders);
    }
}
