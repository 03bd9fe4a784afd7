using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Akka.Actor;
using Akka.TestKit.Xunit2;
using ConfigurationProvider.Service;
using DMS.Stub;
using GARTEVO.Akka.Message.Events;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ConfigurationProvider.Tests;

/// <summary>
/// The whole service as its start joins it, against the DMS stand-in: a change of the camera
/// export file ends with the DMS holding the cameras the export names.
/// </summary>
public sealed class CameraSyncTests : TestKit, IAsyncLifetime
{
    private readonly string _folder = Directory.CreateTempSubdirectory("camera-export").FullName;
    private readonly HttpClient _http = new();
    private WebApplication _dms;
    private string _dmsUrl;

    public async Task InitializeAsync()
    {
        _dms = DmsServer.Build(["--Urls=http://127.0.0.1:0"]);
        await _dms.StartAsync();
        _dmsUrl = _dms.Urls.First();
    }

    public async Task DisposeAsync()
    {
        await _dms.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task Changed_export_adds_modifies_and_removes_the_DMS_cameras()
    {
        var kept = Guid.NewGuid().ToString();
        var added = Guid.NewGuid().ToString();
        // More cameras to remove than one search page (25) holds, so every page must be read.
        var removed = Enumerable.Range(0, 30).Select(_ => Guid.NewGuid().ToString()).ToList();
        foreach (var id in removed.Append(kept))
            await PutCamera(id, "rtsp://10.0.0.1/old");

        var exportPath = Path.Combine(_folder, "cameras.json");
        await StartService(exportPath, false);

        // The watcher starts with the service's actors: until the DMS has the new camera, the export is written again
        // now and then (not so often that each write aborts the sync the last one started).
        var export = Export(kept, added);
        var written = DateTime.MinValue;
        await AwaitAssertAsync(async () =>
        {
            var things = await GetThings();
            if (!things.ContainsKey(added) && DateTime.UtcNow - written > TimeSpan.FromSeconds(15))
            {
                await File.WriteAllTextAsync(exportPath, export);
                written = DateTime.UtcNow;
            }
            Assert.Equal(new[] { added, kept, "ixdalin-dms" }.Order(), things.Keys.Order());
            Assert.Equal("rtsp://10.0.0.2/live", Configuration(things[kept])["url"]!.GetValue<string>());
            Assert.Equal("admin", Configuration(things[kept])["authorization"]!["credentials"]!["name"]!.GetValue<string>());
            // The password reaches the DMS only RSA-OAEP encrypted with its certificate.
            Assert.Equal("s:cret", Configuration(things[kept])["authorization"]!["credentials"]!["password"]!.GetValue<string>());
            Assert.Equal("http://10.0.0.3/video", Configuration(things[added])["url"]!.GetValue<string>());
            Assert.Equal("camera", things[added]["attributes"]!["type"]!.GetValue<string>());
            Assert.True(things["ixdalin-dms"]["features"]!["SyncSignal"]!["properties"]!["sync"]!.GetValue<int>() >= 1);
        }, TimeSpan.FromSeconds(90), TimeSpan.FromMilliseconds(500));
    }

    [Fact]
    public async Task Encrypted_export_is_decrypted_with_the_certificate_and_data_protection()
    {
        var subject = $"ConfigurationProvider Test {Guid.NewGuid()}";
        using var rsa = RSA.Create(2048);
        using var made = new CertificateRequest($"CN={subject}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        using var certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pkcs12), null,
            X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        try
        {
            var exportPath = Path.Combine(_folder, "cameras.json");
            // The export is protected with a key (the entropy), and the key is RSA-OAEP encrypted
            // to the certificate: the .dat holds the protected export, the .json the encrypted key.
            var key = RandomNumberGenerator.GetBytes(32);
            var export = Export(Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            await File.WriteAllBytesAsync(Path.ChangeExtension(exportPath, "dat"),
                ProtectedData.Protect(Encoding.UTF8.GetBytes(export), key, DataProtectionScope.LocalMachine));
            Sys.EventStream.Subscribe(TestActor, typeof(DecryptedFile));
            await StartService(exportPath, true, $$"""{ "StoreName": "My", "StoreLocation": "CurrentUser", "SubjectName": "{{subject}}" }""");

            // The watcher starts with the service's actors; the export is written again until it is seen.
            var encryptedKey = rsa.Encrypt(key, RSAEncryptionPadding.OaepSHA1);
            DecryptedFile? decrypted = null;
            for (var attempt = 0; decrypted is null && attempt < 15; attempt++)
            {
                await File.WriteAllBytesAsync(exportPath, encryptedKey);
                decrypted = ReceiveOne(TimeSpan.FromSeconds(2)) as DecryptedFile;
            }

            Assert.NotNull(decrypted);
            Assert.True(decrypted.Info.IsOk, decrypted.Info.IsError ? decrypted.Info.Error.ToString() : null);
            Assert.Equal(2, decrypted.Info.Ok.Cameras.Length);
        }
        finally
        {
            store.Remove(certificate);
        }
    }

    private async Task StartService(string exportPath, bool isEncrypted, string? certConfig = null)
    {
        var settings = new Dictionary<string, string?>
        {
            ["DMSBaseUrl"] = _dmsUrl,
            ["CameraExportPath"] = exportPath,
            ["CameraExportEncrypted"] = isEncrypted.ToString()
        };
        if (certConfig is not null)
            settings["DefaultConfigProvider"] = certConfig;
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(settings)
            .Build();
        var httpClientFactory = new ServiceCollection().AddHttpClient().BuildServiceProvider()
            .GetRequiredService<IHttpClientFactory>();
        var watcher = ConfigurationProviderActors.Create(Sys, configuration, httpClientFactory);
        await watcher.Ask<ActorIdentity>(new Identify(null), TimeSpan.FromSeconds(5));
    }

    private static string Export(string first, string second) => $$"""
        {
          "ConfigId": "{{Guid.NewGuid()}}",
          "Cameras": [
            { "Id": "{{first}}", "DisplayName": "Gate", "ConnectionString": "rtsp://admin:s%3Acret@10.0.0.2/live" },
            { "Id": "{{second}}", "DisplayName": "Hall", "ConnectionString": "http://10.0.0.3/video" }
          ]
        }
        """;

    private static JsonNode Configuration(JsonObject thing) =>
        thing["features"]!["GatewayConnectivity"]!["desiredProperties"]!["configuration"]!;

    private async Task PutCamera(string id, string url)
    {
        var thing = new JsonObject
        {
            ["attributes"] = new JsonObject { ["type"] = "camera" },
            ["features"] = new JsonObject()
        };
        thing["features"]!["GatewayConnectivity"] = new JsonObject
        {
            ["desiredProperties"] = new JsonObject { ["configuration"] = new JsonObject { ["url"] = url } }
        };
        (await _http.PutAsJsonAsync($"{_dmsUrl}/api/2/things/{id}", thing)).EnsureSuccessStatusCode();
    }

    private async Task<Dictionary<string, JsonObject>> GetThings()
    {
        var things = new Dictionary<string, JsonObject>();
        string? cursor = null;
        do
        {
            var query = cursor is null ? "" : $"?option=cursor({cursor})";
            var page = (await _http.GetFromJsonAsync<JsonObject>($"{_dmsUrl}/api/2/search/things{query}"))!;
            foreach (var item in page["items"]!.AsArray())
                things[item!["thingId"]!.GetValue<string>()] = item.AsObject();
            cursor = page["cursor"]?.GetValue<string>();
        } while (cursor is not null);
        return things;
    }
}
