using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Tests.Shared;

/// <summary>
/// A drive of this machine holding signed packages, as the UI's scanners find them: one folder, a fixed (local) drive;
/// everything else is this machine's file system. The packages are signed by a certificate that this test process
/// trusts as a root (test.runsettings names roots.pem in the output folder as SSL_CERT_FILE). Linked into the test
/// projects that scan packages.
/// </summary>
public sealed class PackageDrive : FileSystem
{
    public const string SignerSubject = "SelreDor.Packages.Tests";

    private static X509Certificate2 s_signer = null!;

    public string Folder { get; } = System.IO.Directory.CreateTempSubdirectory("drive-").FullName + System.IO.Path.DirectorySeparatorChar;

    public override IDriveInfoFactory DriveInfo => new Drives(this, Folder);

    /// <summary>Made before anything in the test process reads the machine's root store.</summary>
    [ModuleInitializer]
    internal static void TrustSigner()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN={SignerSubject}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        s_signer = X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
        System.IO.File.WriteAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "roots.pem"), certificate.ExportCertificatePem());
    }

    /// <summary>
    /// A package folder: its component's metadata file and the description (PackageDescription.json) naming it with
    /// its SHA-256 (hex), signed (Base64, RSA PKCS#1 over the description without its signature);
    /// <paramref name="afterSigning"/> changes the description after it was signed.
    /// </summary>
    public string WritePackage(string name, string component, string version, Action<JObject>? afterSigning = null)
    {
        var directory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Folder, name, version)).FullName;
        var metadata = Encoding.UTF8.GetBytes($"{{\"version\":\"{version}\"}}");
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(directory, component + ".zip"), metadata);
        var description = new JObject
        {
            ["DataSchemaNumber"] = 2,
            ["PackageName"] = name,
            ["PackageVersion"] = version,
            ["SoftwareModuleTypes"] = new JArray("dip:GARTEVO"),
            ["SoftwareComponents"] = new JArray(new JObject
            {
                ["ComponentName"] = component,
                ["FileName"] = component + ".zip",
                ["Timeout"] = "00:30:00",
                ["EULAFile"] = "",
                ["EULAFileHash"] = "",
                ["Sha256"] = Convert.ToHexString(SHA256.HashData(metadata)),
            }),
        };
        using var key = s_signer.GetRSAPrivateKey()!;
        var signature = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(description.ToString()), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        afterSigning?.Invoke(description);
        var signed = new JObject { ["Signature"] = signature };
        signed.Merge(description);
        System.IO.File.WriteAllText(System.IO.Path.Combine(directory, "PackageDescription.json"), signed.ToString());
        return directory;
    }

    /// <summary>
    /// An operation mode in <paramref name="root"/> (default: the drive's <c>modes</c> folder), in the folder the product
    /// names it (<c>Name_Version_OpMode</c>): its metadata file and the signed description (OpModeDescription.json) naming
    /// it with its SHA-256 (hex), beside the folder of its package, which holds the package's metadata zip;
    /// <paramref name="afterSigning"/> changes the description after it was signed.
    /// </summary>
    public string WriteOperationMode(string name, string version, string package, string? root = null, Action<JObject>? afterSigning = null)
    {
        root ??= System.IO.Path.Combine(Folder, "modes");
        var directory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, $"{name}_{version}_OpMode")).FullName;
        System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, package)).FullName, package.ToLowerInvariant() + ".json.zip"), package);
        var metadata = Encoding.UTF8.GetBytes($"{{\"name\":\"{name}\",\"version\":\"{version}\"}}");
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(directory, name + ".json"), metadata);
        var description = new JObject
        {
            ["Name"] = name,
            ["DisplayName"] = name,
            ["Version"] = version,
            ["FileName"] = name + ".json",
            ["FileNameHash"] = Convert.ToHexString(SHA256.HashData(metadata)),
            ["Timeout"] = "00:30:00",
            ["DisplayTimeout"] = "00:20:00",
            ["EULAFile"] = "",
            ["EULAFileHash"] = "",
            ["Packages"] = new JArray(package),
            ["Description"] = name + " operation mode",
            ["IconFile"] = new JArray(),
        };
        using var key = s_signer.GetRSAPrivateKey()!;
        var signed = new JObject { ["Signature"] = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(description.ToString()), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) };
        afterSigning?.Invoke(description);
        signed.Merge(description);
        System.IO.File.WriteAllText(System.IO.Path.Combine(directory, "OpModeDescription.json"), signed.ToString());
        return directory;
    }

    private sealed class Drives(IFileSystem fileSystem, string folder) : IDriveInfoFactory
    {
        public IFileSystem FileSystem => fileSystem;

        public IDriveInfo[] GetDrives() => [New(folder)];

        public IDriveInfo New(string driveName) => new DriveInfoWrapper(fileSystem, new DriveInfo(driveName));

        public IDriveInfo? Wrap(DriveInfo? driveInfo) => driveInfo is null ? null : new DriveInfoWrapper(fileSystem, driveInfo);
    }
}
