using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;

namespace Security.Tests;

/// <summary>
/// A certificate made here and a JSON file whose "Signature" property holds a signature over the rest of the file,
/// as the splitters give it back (the object without that property, indented).
/// </summary>
internal static class SignedJson
{
    public static X509Certificate2 CreateCertificate()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=Security.Tests", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
    }

    /// <summary>
    /// The certificate as a validator finds it in a store: public key only.
    /// </summary>
    public static X509Certificate2 PublicOnly(X509Certificate2 certificate) =>
        X509CertificateLoader.LoadCertificate(certificate.Export(X509ContentType.Cert));

    public static JObject Content() => new()
    {
        ["Name"] = "SystemManagement",
        ["Version"] = "1.4.2",
        ["Components"] = new JArray("Commander", "Executor"),
    };

    public static string Write(JObject content, string signature)
    {
        var signed = new JObject { ["Signature"] = signature };
        signed.Merge(content);
        var file = Path.Combine(Path.GetTempPath(), $"signed-{Guid.NewGuid():N}.json");
        File.WriteAllText(file, signed.ToString());
        return file;
    }

    /// <summary>
    /// Changes one byte of the file: the last digit of the version.
    /// </summary>
    public static void Tamper(string file)
    {
        var bytes = File.ReadAllBytes(file);
        var index = Array.LastIndexOf(bytes, (byte)'2');
        bytes[index] = (byte)'3';
        File.WriteAllBytes(file, bytes);
    }
}
