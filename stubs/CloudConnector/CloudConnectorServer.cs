// Stand-in for the cloud connector service: the HTTP routes and the in-memory device state (see Program.cs).
using System.Text;
using System.Text.Json.Nodes;

namespace CloudConnector.Stub;

public static class CloudConnectorServer
{
    private sealed class Device
    {
        public string? CompanyId;
        public string? RemoteId;
        public string? ProvisioningCallback;
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        // Settings (command line or environment): Urls, RemotePortalUrl (answered in remoteinfo).
        if (string.IsNullOrEmpty(builder.Configuration["Urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5390");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddHttpClient();
        var app = builder.Build();

        var device = new Device();
        var remotePortalUrl = app.Configuration["RemotePortalUrl"];
        var callbacks = app.Services.GetRequiredService<IHttpClientFactory>();

        app.MapGet("/certificate", () =>
        {
            lock (device)
                return device.CompanyId is null ? Results.NotFound() : Results.Ok(new { companyId = device.CompanyId });
        });

        app.MapPost("/certificate/create", async (HttpRequest request) =>
        {
            var body = await ReadJson(request);
            var companyId = body?["companyId"]?.GetValue<string>();
            var callback = body?["callback"]?.GetValue<string>();
            if (BasicUser(request) is null || string.IsNullOrEmpty(companyId))
                return Results.BadRequest();
            lock (device)
            {
                // One certificate per device: a second one for another company is a duplicate.
                if (device.CompanyId is not null && device.CompanyId != companyId)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                device.CompanyId = companyId;
            }
            CallBack(callbacks, HttpMethod.Post, callback, new JsonObject { ["status"] = "success" });
            return Results.Accepted();
        });

        app.MapDelete("/certificate", () =>
        {
            lock (device)
            {
                if (device.CompanyId is null)
                    return Results.NotFound();
                device.CompanyId = null;
                return Results.Ok();
            }
        });

        app.MapGet("/provisioning", () =>
        {
            lock (device)
                return device.RemoteId is null
                    ? Results.Json(new { provisioned = false }, statusCode: StatusCodes.Status404NotFound)
                    : Results.Json(new { provisioned = true, remoteId = device.RemoteId });
        });

        app.MapPost("/provisioning", async (HttpRequest request) =>
        {
            var body = await ReadJson(request);
            var callback = body?["callback"]?.GetValue<string>();
            if (BasicUser(request) is null)
                return Results.BadRequest();
            lock (device)
            {
                // Provisioning needs the device certificate first.
                if (device.CompanyId is null)
                    return Results.BadRequest();
                device.RemoteId ??= Guid.NewGuid().ToString();
                device.ProvisioningCallback = callback;
            }
            CallBack(callbacks, HttpMethod.Put, callback, new JsonObject { ["provisioned"] = true });
            return Results.Accepted();
        });

        // A removed provisioning is told to the callback URL that the provisioning carried.
        app.MapDelete("/provisioning", () =>
        {
            lock (device)
            {
                if (device.RemoteId is null)
                    return Results.NotFound();
                device.RemoteId = null;
                CallBack(callbacks, HttpMethod.Put, device.ProvisioningCallback, new JsonObject { ["provisioned"] = false });
                return Results.Ok();
            }
        });

        // A provisioned device counts as connected to the portal.
        app.MapGet("/suiteconnstatus", () =>
        {
            bool connected;
            lock (device)
                connected = device.RemoteId is not null;
            return Results.Text($"{{ \"connected\" : {(connected ? "true" : "false")} }}", "application/json");
        });

        app.MapGet("/remoteinfo", () =>
        {
            var info = new JsonObject { ["remote_portal_url"] = remotePortalUrl };
            lock (device)
            {
                if (device.RemoteId is not null)
                    info["remote_thing"] = new JsonObject
                    {
                        ["attributes"] = new JsonObject
                        {
                            ["remotePortal"] = new JsonObject { ["remoteId"] = device.RemoteId }
                        }
                    };
            }
            return Results.Text(info.ToJsonString(), "application/json");
        });

        return app;
    }

    private static async Task<JsonNode?> ReadJson(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
    }

    private static string? BasicUser(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return null;
        var pair = Encoding.ASCII.GetString(Convert.FromBase64String(header["Basic ".Length..].Trim()));
        var colon = pair.IndexOf(':');
        return colon > 0 ? pair[..colon] : null;
    }

    /// <summary>
    /// Calls the UI back once the request that carried the callback URL has been answered.
    /// </summary>
    private static void CallBack(IHttpClientFactory clients, HttpMethod method, string? url, JsonObject body)
    {
        if (string.IsNullOrEmpty(url))
            return;
        _ = Task.Run(async () =>
        {
            await Task.Delay(200);
            using var message = new HttpRequestMessage(method, url)
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
            };
            try
            {
                using var response = await clients.CreateClient().SendAsync(message);
            }
            catch (HttpRequestException)
            {
                // The UI is not listening; the service keeps its state all the same.
            }
        });
    }
}
