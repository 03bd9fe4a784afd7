/*
 * Drives the install command end to end inside one cluster node. Setup, run as the base
 * constructor's argument, makes a temporary root with a git bucket, sets PATH and the environment,
 * and builds the services; the constructor then serves files over a local HttpListener, joins the
 * node to itself, creates the named actors and subscribes TestActor to the status and
 * installed-list topics, creating the command manager last. Each test registers the bytes to serve
 * through ServeComponent, publishes with RunCommand and compares the status names it gets back.
 * The static Root is set again for each test instance and deleted in Dispose.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using Akka.TestKit.Xunit2;
using InstallationDomain.Akka;
using InstallationDomain.Akka.Actors;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Scoop.Actors;
using InstallationDomain.Akka.Services;
using InstallationDomain.Akka.Services.Contract;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Akka.Services;
using Ixdalin.Security.Akka.Services.Contract;
using Ixdalin.Security.Signature.Services;
using Ixdalin.Security.Signature.Services.Contract;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Scoop.Akka;
using Scoop.Akka.Actors;
using Scoop.Akka.Services;
using SharedDomain;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;

namespace InstallationDomain.Tests;

/// <summary>
/// The install job as the Commander runs it: a SelreDorCommand "install" on pub/sub reaches the
/// SelreDorCommandManagerActor, whose coordinator downloads the component's metadata zip (served on 127.0.0.1),
/// checks its signature against the certificate in the machine's root store, writes the manifest into the Scoop
/// bucket and installs the component through powershell.exe and the scoop stand-in (stubs/bin). The actors and
/// services are made as 025's InitializationService and configurations make them, in a single-node cluster.
/// </summary>
[Collection("SCOOP environment")]
public sealed class InstallCommandTests : TestKit, IDisposable
{
    private const string ComponentName = "demo-tool";
    private const string Version = "1.4.2";
    /// <summary>
    /// One limit shared by cluster start-up, topic polling, every status wait and the
    /// installed-list wait.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromMinutes(2);

    private static readonly Config NodeConfig = ConfigurationFactory.ParseString(@"
        akka.actor.provider = cluster
        akka.remote.dot-netty.tcp.hostname = 127.0.0.1
        akka.remote.dot-netty.tcp.port = 0");

    private static string Root = string.Empty;
    /// <summary>
    /// Made once per class load, so roots.pem exists before any test runs; the same key signs every
    /// manifest.
    /// </summary>
    private static readonly X509Certificate2 SigningCertificate = TrustedCertificate();
    private readonly HttpListener _server = new();
    /// <summary>
    /// Keyed by absolute request path; an entry must be added before the request that needs it is
    /// made.
    /// </summary>
    private readonly Dictionary<string, byte[]> _served = new();
    /// <summary>
    /// Ends with "/", so repository paths are appended straight to it.
    /// </summary>
    private readonly string _baseUrl;

    public InstallCommandTests() : base(Setup(), "SystemManagement")
    {
        _baseUrl = Serve();
        var cluster = global::Akka.Cluster.Cluster.Get(Sys);
        // Joining its own address forms a single-node cluster, and the member has to be Up before
        // pub/sub delivers anything.
        cluster.Join(cluster.SelfAddress);
        AwaitCondition(() => cluster.State.Members.Any(m => m.Status == global::Akka.Cluster.MemberStatus.Up), Wait);

        var resolver = DependencyResolver.For(Sys);
        Sys.ActorOf(resolver.Props<ScoopManifestActor>(), "ComponentInfo");
        Sys.ActorOf(resolver.Props<ScoopMapActor>(), nameof(ScoopMapActor));
        Sys.ActorOf(resolver.Props<ScoopInfoActor>(), nameof(ScoopInfoActor));
        Sys.ActorOf(resolver.Props<WindowsPlatformActor>(), "PlatformInfo");
        Sys.ActorOf(resolver.Props<ScoopInstallationDomainMapActor>(), nameof(ScoopInstallationDomainMapActor));
        Sys.ActorOf(resolver.Props<ValidateMetadataHandlerActor>(), nameof(ValidateMetadataHandlerActor));
        Sys.ActorOf(resolver.Props<InstallationValidatorActor>(), nameof(InstallationValidatorActor));
        Sys.ActorOf(resolver.Props<IntegrityActor>(), nameof(IntegrityActor));
        Sys.ActorOf(resolver.Props<ClusterComponentsInstalledActor>(), nameof(ClusterComponentsInstalledActor));
        Sys.ActorOf(resolver.Props<ClusterComponentInfoActor>(), nameof(ClusterComponentInfoActor));

        var mediator = DistributedPubSub.Get(Sys).Mediator;
        // Every subscription is acknowledged before the manager exists, so none of its statuses
        // can be published unheard.
        foreach (var topic in new[] { nameof(InstallationStatusChanged), nameof(ComponentsInstalledCollected) })
        {
            mediator.Tell(new Subscribe(topic, TestActor));
            ExpectMsg<SubscribeAck>();
        }

        // Created last, once the actors it works with exist and the subscriptions are in.
        Sys.ActorOf(resolver.Props<SelreDorCommandManagerActor>(), nameof(SelreDorCommandManagerActor));
    }

    [Fact]
    public void Install_runs_to_success_and_the_installed_list_names_the_component()
    {
        var command = ServeComponent(signatureValid: true);

        // Stops at FINISHED_SUCCESS or at the first status whose Success is false.
        var statuses = RunCommand(command, status => status == InstallationStatus.FINISHED_SUCCESS || !status.Success);

        Assert.Equal(new[] { "START", "UPDATE_METADATA", "INSTALLING", "FINISHED_SUCCESS" }, statuses);
        Assert.True(File.Exists(Path.Combine(Root, "scoop", "apps", ComponentName, Version, "tool.sh")));
        // Lists that arrive empty are skipped until one names a component.
        var installed = FishForMessage<ComponentsInstalledCollected>(collected => collected.Components.Any(), Wait);
        var component = Assert.Single(installed.Components, c => c.Key == ComponentName).Value;
        Assert.Equal(Version, component.Version);
    }

    [Fact]
    public void Install_with_a_bad_signature_ends_in_the_metadata_content_error()
    {
        var command = ServeComponent(signatureValid: false);

        var statuses = RunCommand(command, status => status == InstallationStatus.FINISHED_SUCCESS || !status.Success);

        // The version was changed after signing, so the run fails on the metadata and never
        // reaches INSTALLING.
        Assert.Equal(new[] { "START", "UPDATE_METADATA", "UPDATE_METADATA_ERROR_EXTRACTION_CONTENT" }, statuses);
        Assert.False(Directory.Exists(Path.Combine(Root, "scoop", "apps", ComponentName)));
    }

    [Fact]
    public void Install_of_a_package_that_does_not_match_its_manifest_hash_fails_and_installs_nothing()
    {
        var command = ServeComponent(signatureValid: true, hashValid: false);

        var statuses = RunCommand(command, status => status == InstallationStatus.FINISHED_SUCCESS || !status.Success);

        // A hash of 64 zeros passes the metadata checks and then fails at install time.
        Assert.Equal(new[] { "START", "UPDATE_METADATA", "INSTALLING", "INSTALLATION_ERROR" }, statuses);
        Assert.False(Directory.Exists(Path.Combine(Root, "scoop", "apps", ComponentName)));
    }

    [Fact]
    public void A_download_that_fails_at_once_leaves_the_downloader_ready_for_the_next_request()
    {
        ServeComponent(signatureValid: true);
        var factory = DependencyResolver.For(Sys).Resolver
            .GetService<InstallationDomain.Akka.Features.Installation.Services.Contract.IInstallationActorFactory>();
        // Made as the factory makes it for UpdateMetadataActor, and asked twice as one actor.
        var downloader = Sys.ActorOf(FileDownloadActor.CreateProps(factory));
        var folder = Path.Combine(Root, "downloads");

        // A relative url makes the Uri constructor throw, so the request fails before any download starts.
        var relative = Guid.NewGuid();
        downloader.Tell(new DownloadRequest(relative, $"repository/metadata/{ComponentName}.zip", folder, TimeSpan.FromMinutes(1)));
        // The failure carries the request's Guid and is reported as a connection failure.
        var failure = FishForMessage<DownloadFailure>(m => m.Guid == relative, Wait);
        Assert.Equal(DownloadErrorCode.CONNECTION_FAILURE, failure.ErrorCode);

        var valid = Guid.NewGuid();
        // The same actor must still answer after its first request failed.
        downloader.Tell(new DownloadRequest(valid, $"{_baseUrl}repository/metadata/{ComponentName}.zip", folder, TimeSpan.FromMinutes(1)));
        FishForMessage<DownloadCompleted>(m => m.Guid == valid, Wait);
        // The file is named after the last segment of the url.
        Assert.True(File.Exists(Path.Combine(folder, $"{ComponentName}.zip")));
    }

    /// <summary>
    /// Publishes the command as 069 and 066 do, once the manager has subscribed, again while it still answers BUSY (its
    /// start-up check), and gives the names of the statuses up to the last one.
    /// </summary>
    private List<string> RunCommand(SelreDorCommand command, Func<InstallationStatus, bool> last)
    {
        var mediator = DistributedPubSub.Get(Sys).Mediator;
        var statuses = new List<string>();
        // Every wait below shares this deadline, so the whole run takes at most Wait.
        var deadline = DateTime.UtcNow + Wait;
        // A message published before the manager's subscription is in reaches no one.
        AwaitCondition(() => mediator.Ask<CurrentTopics>(GetTopics.Instance, Wait).Result.Topics.Contains(nameof(SelreDorCommand)), Wait);
        mediator.Tell(new Publish(nameof(SelreDorCommand), command));
        while (true)
        {
            var changed = FishForMessage<InstallationStatusChanged>(m => m.RequesterId == command.RequesterId, deadline - DateTime.UtcNow);
            // BUSY only triggers a retry before any other status has been seen; after that it is
            // recorded like any other status.
            if (changed.Status == InstallationStatus.BUSY && statuses.Count == 0)
            {
                // Longer than the manager's 10-second wait for its start-up check's answer, which each message it
                // receives starts again: published sooner, a lost answer would keep it BUSY.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(11));
                mediator.Tell(new Publish(nameof(SelreDorCommand), command));
                continue;
            }

            // Names are kept rather than the status objects, so the tests compare plain strings.
            statuses.Add(changed.Status.Name);
            if (last(changed.Status)) return statuses;
        }
    }

    /// <summary>
    /// Serves the component's package and its metadata zip, which holds the manifest (with the package's SHA-256, or
    /// another) signed with the trusted certificate (or changed after signing), and gives the command that installs it.
    /// </summary>
    private SelreDorCommand ServeComponent(bool signatureValid, bool hashValid = true)
    {
        // The package holds a single script, which the success test later looks for under apps.
        var package = Zip(("tool.sh", "#!/bin/sh\necho demo\n"));
        // This path is the one the metadata prefix url and the url's last two segments give for
        // this component.
        _served[$"/repository/{ComponentName}/{ComponentName}-{Version}.zip"] = package;

        // The url's last two segments are kept and put under the metadata's prefix url.
        var manifest = new JObject
        {
            ["version"] = Version,
            ["url"] = $"https://packages.example/{ComponentName}/{ComponentName}-{Version}.zip",
            ["bin"] = new JArray("tool.sh"),
            ["hash"] = hashValid ? Convert.ToHexString(SHA256.HashData(package)) : new string('0', 64),
        };
        // The signature covers manifest.ToString(), the indented object without the Signature
        // property.
        var signature = SignatureService.CreateSHA256HashService()
            .GetRSASignatureAsString(manifest.ToString(), HashEncode.BASE64, SigningCertificate);
        // Changed after signing, so the served content no longer matches the signature.
        if (!signatureValid) manifest["version"] = "1.4.3";
        // Signature comes first, followed by the manifest's properties merged in.
        var signed = new JObject { ["Signature"] = signature };
        signed.Merge(manifest);
        _served[$"/repository/metadata/{ComponentName}.zip"] = Zip(($"{ComponentName}.json", signed.ToString()));

        // The five-minute timeout lies between the two-minute minimum and the 24-day maximum set
        // in Setup; the last argument is a fresh requester id.
        return new SelreDorCommand(Guid.NewGuid(), CommandType.install, ComponentName, Version,
            new SharedDomain.Timeout(TimeSpan.FromMinutes(5)), $"{_baseUrl}repository/metadata/{ComponentName}.zip", Guid.NewGuid().ToString());
    }

    /// <summary>
    /// The registrations of 025's InstallationDomainConfiguration, ScoopConfiguration and WindowsPlatformConfiguration
    /// with the settings a Linux run takes, resolved from one scope as its InitializationService does.
    /// </summary>
    private static ActorSystemSetup Setup()
    {
        // Runs once per test instance, because xUnit makes a new instance for each test.
        Root = Directory.CreateTempSubdirectory("install-command-").FullName;
        var scoop = Path.Combine(Root, "scoop");
        var bucket = Directory.CreateDirectory(Path.Combine(scoop, "buckets", "ixdalin")).FullName;
        // The bucket has to be a git repository; the GIT_ names and emails set below let commits
        // succeed without any user git configuration.
        Git(bucket, "init", "-q");
        // Five levels above the output folder, where stubs/bin lives.
        var repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var tools = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools");
        // Prepended with ":" as a Unix PATH, so stubs/bin is searched first, then the dotnet
        // global tools folder.
        Environment.SetEnvironmentVariable("PATH", $"{Path.Combine(repo, "stubs", "bin")}:{tools}:{Environment.GetEnvironmentVariable("PATH")}");
        // The platform services read their host store from here, under this run's root.
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Path.Combine(Root, "host"));
        Environment.SetEnvironmentVariable("SCOOP", scoop);
        foreach (var name in new[] { "GIT_AUTHOR_NAME", "GIT_COMMITTER_NAME" }) Environment.SetEnvironmentVariable(name, "Installation Tests");
        foreach (var name in new[] { "GIT_AUTHOR_EMAIL", "GIT_COMMITTER_EMAIL" }) Environment.SetEnvironmentVariable(name, "tests@127.0.0.1");

        var services = new ServiceCollection();
        services.Configure<InstallationOptions>(o =>
        {
            o.Commander = new Component { Name = "selredor-commander", Service = "Ixdalin.InstallationCommander" };
            o.Executor = new Component { Name = "selredor-executor", Service = "Ixdalin.Executor" };
            o.CloudConnector = new Component { Name = "selredor-cloudconnector", Service = "Ixdalin.CloudConnector" };
            o.MinimumTimeout = TimeSpan.FromMinutes(2);
            o.MaximumTimeout = TimeSpan.FromDays(24);
            o.DefaultTimeout = TimeSpan.FromMinutes(30);
            o.StartServiceTimeout = TimeSpan.FromMinutes(1);
        });
        // The validators run when the options are first read, so a bad value fails the actor that
        // reads it.
        services.AddSingleton<IValidateOptions<InstallationOptions>, ValidateInstallationOptions>();
        services.Configure<MetadataOptions>(o =>
        {
            o.DestinationFolder = bucket;
            o.WorkingFolder = Path.Combine(Root, "metadata");
            o.PackageDisplayInfoRepository = Path.Combine(Root, "display");
            o.PackageDisplayInfoJsonFileName = "PackageDisplayInfo.json";
            o.DownloadTimeout = TimeSpan.FromMinutes(1);
            o.SyncTimeout = TimeSpan.FromMinutes(1);
        });
        services.AddSingleton<IValidateOptions<MetadataOptions>, ValidateMetadataOptions>();
        services.Configure<SecurityOptions>(o => o.Certificate = new Certificate { SubjectName = "Installation.Tests" });
        services.Configure<ComponentsOptions>(o =>
        {
            o.SystemManagementAlias = "selredor";
            o.SystemManagementInstaller = new List<string> { "SystemManager" };
            o.AcceptedPublishers = new List<string> { "ixdalin" };
            o.WellKnowComponents = new List<string>();
        });
        services.AddSingleton<IValidateOptions<ComponentsOptions>, ValidateComponentsOptions>();
        // All scoped services come from the one scope made below, so each acts as a single
        // instance for the whole actor system.
        services.AddScoped(typeof(InstallationDomain.Akka.Features.Installation.Services.Contract.IInstallationActorFactory), typeof(InstallationActorFactory));
        services.AddScoped(typeof(IProcessService), typeof(ProcessService));
        services.AddScoped(typeof(IComponentsInstalledService), typeof(ComponentsInstalledService));
        services.AddSingleton(typeof(ISignatureValidator), SignatureService.CreateSHA256HashService());
        services.AddScoped(typeof(ISignatureFileSplitter), typeof(SignatureJsonFileSplitter));
        services.AddScoped(typeof(IManifestService), typeof(ManifestService));
        services.AddScoped(typeof(IInstallationPersistance), typeof(InstallationPersistance));
        // A new FileSystem is made each time one is resolved.
        services.AddTransient<IFile>(_ => new FileSystem().File);
        services.AddTransient<IDirectory>(_ => new FileSystem().Directory);

        services.Configure<ScoopOptions>(o => o.BucketPath = "buckets/ixdalin");
        services.AddSingleton<IValidateOptions<ScoopOptions>, ValidateScoopOptions>();
        services.AddScoped(typeof(IScoopActorFactory), typeof(ScoopActorFactory));
        services.AddScoped(typeof(ScoopManifestService), typeof(ScoopManifestService));
        services.AddScoped(typeof(ICommandProviderService), typeof(ScoopMapService));
        services.AddScoped(typeof(IValidateProcessedInfo), typeof(ScoopInfoService));

        services.AddScoped(typeof(IWindowsPlatformActorFactory), typeof(WindowsPlatformActorFactory));
        services.AddScoped(typeof(IHardwareInfoService), typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService), typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService), typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService), typeof(WindowsSoftwareInfoService));

        var scope = services.BuildServiceProvider().CreateScope();
        // DependencyResolverSetup lets resolver.Props in the constructor build actors from this
        // provider.
        return BootstrapSetup.Create().WithConfig(NodeConfig).And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    /// <summary>
    /// The signing certificate, trusted as a root of this machine for the test process: test.runsettings starts it
    /// with SSL_CERT_FILE naming roots.pem in the output folder, where IntegrityActor looks it up by subject name.
    /// </summary>
    private static X509Certificate2 TrustedCertificate()
    {
        // A 2048-bit key; validity of one day either side of now absorbs clock differences.
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=Installation.Tests", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        // Written as PEM to the output folder, where the runsettings' SSL_CERT_FILE points.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "roots.pem"), certificate.ExportCertificatePem());
        // This instance keeps the private key, which ServeComponent needs for signing.
        return certificate;
    }

    private static byte[] Zip(params (string Name, string Content)[] entries)
    {
        var zip = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed, which is when the
        // central directory is written.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (var (name, content) in entries)
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    writer.Write(content);
        // Read only after the archive is disposed, so the bytes form a complete zip.
        return zip.ToArray();
    }

    private string Serve()
    {
        // Binding to port 0 lets the OS pick a free port, released again for HttpListener to take.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server.Prefixes.Add($"http://127.0.0.1:{port}/");
        _server.Start();
        // Requests are served one at a time on a background task until the listener is closed.
        _ = Task.Run(async () =>
        {
            while (_server.IsListening)
            {
                var context = await _server.GetContextAsync();
                // Only the path is looked up; any query string is ignored.
                if (_served.TryGetValue(context.Request.Url!.AbsolutePath, out var bytes))
                {
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes);
                }
                else context.Response.StatusCode = 404;
                // Closing the response sends it to the client.
                context.Response.Close();
            }
        });
        return $"http://127.0.0.1:{port}/";
    }

    private static void Git(string folder, params string[] arguments)
    {
        var start = new System.Diagnostics.ProcessStartInfo("git") { WorkingDirectory = folder };
        foreach (var argument in arguments) start.ArgumentList.Add(argument);
        // Waits for git to exit, so the bucket is a repository before any service uses it.
        System.Diagnostics.Process.Start(start)!.WaitForExit();
    }

    public new void Dispose()
    {
        // The server is closed first, then the actor system is shut down, and only then is Root
        // deleted, so nothing in the system is still writing there.
        _server.Close();
        base.Dispose();
        Directory.Delete(Root, true);
    }
}
