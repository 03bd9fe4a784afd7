/*
 * Runs an install through the mapping and process layers. ScoopMapService turns an install command
 * into component commands, ProcessService turns those into process commands, and a ProcessActor
 * runs them and replies with one result per command. The constructor points PATH and SCOOP, which
 * are process-wide, at this instance's temporary root. The collection attribute keeps tests that
 * share them from running in parallel.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Akka.Actor;
using Akka.Configuration;
using Akka.TestKit.Xunit2;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Scoop.Akka.Services;
using SharedDomain;
using SharedDomain.Messages.Commands;
using ProcessService = InstallationDomain.Akka.Services.ProcessService;

namespace InstallationDomain.Tests;

/// <summary>
/// The Scoop leg of the install job: the commands that ScoopMapService makes for an install, run by the ProcessActor
/// through powershell.exe (stubs/bin) against a bucket whose package is served on 127.0.0.1.
/// </summary>
[Collection("SCOOP environment")]
public sealed class ScoopTests : TestKit, IDisposable
{
    private static readonly Config NodeConfig = ConfigurationFactory.ParseString(@"
        akka.actor.provider = cluster
        akka.remote.dot-netty.tcp.hostname = 127.0.0.1
        akka.remote.dot-netty.tcp.port = 0");

    private readonly string _root = Directory.CreateTempSubdirectory("scoop-").FullName;
    private readonly HttpListener _server = new();

    public ScoopTests() : base(NodeConfig)
    {
        // Five levels up from the test output folder is the repository root, which holds
        // stubs/bin.
        var repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var bin = Path.Combine(repo, "stubs", "bin");
        var tools = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools");
        // stubs/bin comes first so its stub is found before any other program of the same name;
        // ':' is the Unix PATH separator.
        Environment.SetEnvironmentVariable("PATH", $"{bin}:{tools}:{Environment.GetEnvironmentVariable("PATH")}");
        Environment.SetEnvironmentVariable("SCOOP", _root);
        global::Akka.Cluster.Cluster.Get(Sys).Join(global::Akka.Cluster.Cluster.Get(Sys).SelfAddress);
    }

    [Fact]
    public void InstallCommandsInstallTheComponentFromTheBucket()
    {
        var url = ServePackage("demo-tool.zip", "tool.sh", "#!/bin/sh\necho demo\n");
        var bucket = Directory.CreateDirectory(Path.Combine(_root, "buckets", "ixdalin")).FullName;
        // The manifest's url points at the local server and bin names the zip entry; the version
        // and component name match the command below.
        File.WriteAllText(Path.Combine(bucket, "demo-tool.json"), $"{{\"version\":\"1.4.2\",\"url\":\"{url}\",\"bin\":\"tool.sh\"}}");

        var command = new SelreDorCommand(Guid.NewGuid(), CommandType.install, "demo-tool", "1.4.2", new Timeout(TimeSpan.FromMinutes(2)));
        var sequence = new Sequence<ComponentCommand>(new ScoopMapService().MapFromCommandSequence(command));
        var processes = new ProcessService().CreateCommandSequence(command.RequesterId, sequence, command.Timeout);
        // TestActor is the sender, so the ProcessSequenceExecuted reply comes to this test.
        Sys.ActorOf(ProcessActor.Props).Tell(processes, TestActor);

        var executed = ExpectMsg<ProcessSequenceExecuted>(TimeSpan.FromMinutes(2));
        Assert.All(executed.Events, result => Assert.True(result.IsOk, result.ToString()));
        // The installed file lands under apps/<name>/<version> inside the temporary root that
        // SCOOP names.
        Assert.True(File.Exists(Path.Combine(_root, "apps", "demo-tool", "1.4.2", "tool.sh")));
    }

    private string ServePackage(string name, string entry, string content)
    {
        var zip = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed. The writer is
        // disposed first, so the entry is complete before the archive writes its directory.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
            writer.Write(content);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server.Prefixes.Add($"http://127.0.0.1:{port}/");
        _server.Start();
        var bytes = zip.ToArray();
        // The same zip bytes answer every request, whatever its path.
        _ = Task.Run(async () =>
        {
            while (_server.IsListening)
            {
                var context = await _server.GetContextAsync();
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
        return $"http://127.0.0.1:{port}/{name}";
    }

    public new void Dispose()
    {
        // The server is closed before the root is deleted; base.Dispose then shuts down the actor
        // system.
        _server.Close();
        Directory.Delete(_root, true);
        base.Dispose();
    }
}
