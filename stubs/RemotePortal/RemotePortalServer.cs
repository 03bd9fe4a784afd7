// Stand-in for the Remote Portal's REST server: the HTTPS route, its certificate and the configured users (see Program.cs).
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

namespace RemotePortal.Stub;

public static class RemotePortalServer
{
    public static string HostName(string[] args) =>
        new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddCommandLine(args)
            .Build()["HostName"] ?? "remoteportal.test";

    /// <summary>
    /// A self-signed server certificate for hostName.
    /// </summary>
    public static X509Certificate2 CreateCertificate(string hostName)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest($"CN={hostName}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName(hostName);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        // A new key and certificate are made at each start, valid from a day back to a year ahead,
        // so a client must trust the PEM file written by the same run.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    public static WebApplication Build(string[] args, X509Certificate2 certificate)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        // Settings (command line or environment): Urls, HostName, CertificateFile, Users.
        if (string.IsNullOrEmpty(builder.Configuration["Urls"]))
            builder.WebHost.UseUrls("https://127.0.0.1:5391");
        builder.WebHost.UseKestrelHttpsConfiguration();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        if (app.Configuration["CertificateFile"] is { Length: > 0 } certificateFile)
            File.WriteAllText(certificateFile, certificate.ExportCertificatePem() + "\n");

        var users = app.Configuration.GetSection("Users");

        app.MapGet("/user/companies", (HttpRequest request) =>
        {
            var (name, password) = BasicCredentials(request);
            var user = name is null ? null : users.GetSection(name);
            if (user is null || !user.Exists() || user["Password"] != password)
                return Results.Json(new { code = 50005, message = "Invalid user credentials" }, statusCode: StatusCodes.Status401Unauthorized);

            var companies = new JsonArray();
            foreach (var company in user.GetSection("Companies").GetChildren())
                companies.Add(new JsonObject
                {
                    ["remoteId"] = company["remoteId"],
                    ["name"] = company["name"],
                    ["role"] = company["role"],
                    ["verified"] = bool.TryParse(company["verified"], out var verified) && verified
                });
            return Results.Text(companies.ToJsonString(), "application/json");
        });

        return app;
    }

    private static (string? Name, string? Password) BasicCredentials(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return (null, null);
        var pair = Encoding.ASCII.GetString(Convert.FromBase64String(header["Basic ".Length..].Trim()));
        var colon = pair.IndexOf(':');
        return colon < 0 ? (null, null) : (pair[..colon], pair[(colon + 1)..]);
    }
}
