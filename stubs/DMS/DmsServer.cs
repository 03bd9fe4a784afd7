// Stand-in for the DMS server: the HTTP routes and the in-memory store of things (see Program.cs).
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

namespace DMS.Stub;

public static class DmsServer
{
    private const int PageSize = 25;
    private static readonly string[] Modes = ["RSA-OAEP-SHA-256", "RSA-OAEP-SHA-1"];

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        // Settings (command line or environment): Urls, DmsThingId, DmsType.
        if (string.IsNullOrEmpty(builder.Configuration["Urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5380");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var things = new SortedDictionary<string, JsonObject>(StringComparer.Ordinal);
        var dmsThingId = app.Configuration["DmsThingId"] ?? "ixdalin-dms";
        things[dmsThingId] = new JsonObject
        {
            ["thingId"] = dmsThingId,
            ["attributes"] = new JsonObject { ["type"] = app.Configuration["DmsType"] ?? "dms" },
            ["features"] = new JsonObject()
        };
        var rsa = RSA.Create(2048);
        var certificate = new CertificateRequest("CN=DMS", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        var privateKey = certificate.GetRSAPrivateKey()!;
        var certificatePem = certificate.ExportCertificatePem();

        var api = app.MapGroup("/api/2");

        api.MapGet("/search/things", (string? option) =>
        {
            var start = 0;
            if (option is { } o && o.StartsWith("cursor(") && o.EndsWith(")"))
                start = int.Parse(o["cursor(".Length..^1]);
            lock (things)
            {
                var page = things.Values.Skip(start).Take(PageSize).Select(t => t.DeepClone()).ToArray();
                var result = new JsonObject { ["items"] = new JsonArray(page) };
                if (start + PageSize < things.Count)
                    result["cursor"] = (start + PageSize).ToString();
                return Results.Text(result.ToJsonString(), "application/json");
            }
        });

        api.MapPut("/things/{thingId}", async (string thingId, HttpRequest request) =>
        {
            var thing = (await JsonNode.ParseAsync(request.Body))!.AsObject();
            thing["thingId"] = thingId;
            lock (things)
            {
                var created = things.TryAdd(thingId, thing);
                if (!created)
                    things[thingId] = thing;
                return created ? Results.Created($"/api/2/things/{thingId}", null) : Results.NoContent();
            }
        });

        api.MapDelete("/things/{thingId}", (string thingId) =>
        {
            lock (things)
                return things.Remove(thingId) ? Results.NoContent() : Results.NotFound();
        });

        api.MapGet("/things/{thingId}/certificate", (string thingId) =>
            thingId == dmsThingId
                ? Results.Json(new { certificate = certificatePem, modes = Modes })
                : Results.NotFound());

        api.MapPost("/things/{thingId}/features/{featureId}/inbox/messages/{subject}",
            async (string thingId, string featureId, string subject, HttpRequest request) =>
        {
            var body = (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
            string? password = null;
            if (body["password"]?.GetValue<string>() is { Length: > 0 } encrypted)
            {
                var mode = body["mode"]?.GetValue<string>() ?? string.Empty;
                var padding = mode.Contains("SHA-256") ? RSAEncryptionPadding.OaepSHA256 : RSAEncryptionPadding.OaepSHA1;
                password = Encoding.UTF8.GetString(privateKey.Decrypt(Convert.FromBase64String(encrypted), padding));
            }
            lock (things)
            {
                if (!things.TryGetValue(thingId, out var thing))
                    return Results.NotFound();
                if (password is not null)
                {
                    Ensure(thing, "features", "GatewayConnectivity", "desiredProperties", "configuration", "authorization", "credentials")["password"] = password;
                }
                else
                {
                    var properties = Ensure(thing, "features", featureId, "properties");
                    properties[subject] = (properties[subject]?.GetValue<int>() ?? 0) + 1;
                }
                return Results.Accepted();
            }
        });

        return app;
    }

    private static JsonObject Ensure(JsonObject node, params string[] path)
    {
        foreach (var name in path)
        {
            if (node[name] is not JsonObject child)
                node[name] = child = new JsonObject();
            node = child;
        }
        return node;
    }
}
