/*
 * Decrypts a camera export in two layers. The file at filePath holds a key encrypted for the
 * certificate's RSA key pair. That key is unwrapped with the private key and used as entropy to
 * DPAPI-unprotect the companion .dat file, whose bytes decode to UTF-8 JSON.
 * DecryptFileToStringAsync reports failures as Result errors, and DecryptFileToObjectAsync turns
 * them into an exception.
 */
using Ixdalin.Foundation;
using GARTEVO.Akka.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace GARTEVO.Akka.Services;

/// <summary>
/// Service with all available actions for any exported file
/// </summary>
public sealed class DecryptorService : IDecryptorService
{
    #region private_properties
    private CameraConfiguration cameraConfiguration;
    private ICertificateService certificateService;
    #endregion
    #region constructor

    public DecryptorService(
        CameraConfiguration cameraConfiguration,
        ICertificateService certificateService)
    {
        this.cameraConfiguration = cameraConfiguration;
        this.certificateService = certificateService;
    }
    #endregion
    #region public_methods
        
    /// <summary>
    /// Decrypt an exported file to an object
    /// </summary>
    [SupportedOSPlatform("windows")]
    public async Task<T> DecryptFileToObjectAsync<T>(string filePath)
    {
        var result = await DecryptFileToStringAsync(filePath);
        if (result.IsError)
        {
            // The decrypt actor catches this and replies with an error DecryptedFile, which counts
            // as one failed attempt.
            throw new Exception($"Error Decrypt the file");
        }
        return JsonConvert.DeserializeObject<T>(result.Ok)!;
    }

    /// <summary>
    /// Decrypt the exported file to string
    /// </summary>
    [SupportedOSPlatform("windows")]
    public Task<Result<string, Exception>> DecryptFileToStringAsync(string filePath)
    {
        // Task.Run moves the blocking file I/O, certificate lookup and crypto work off the calling
        // thread.
        return Task.Run<Result<string, Exception>>(() =>
        {
            // The companion path only swaps the extension; for example, exports/cams.enc becomes
            // exports/cams.dat.
            if (!File.Exists(Path.ChangeExtension(filePath, "dat")))
            {
                return Result.Error<string, Exception>(new InvalidOperationException($"Entropy file doesn't exist. {filePath} (DAT)"));
            }

            if (!File.Exists(filePath))
            {
                return Result.Error<string, Exception>(new InvalidOperationException($"Encrypted file doesn't exist. {filePath}"));
            }

            try
            {
                var task = File.ReadAllBytesAsync(Path.ChangeExtension(filePath, "dat"));
                using FileStream fileStream = File.Open(filePath, System.IO.FileMode.Open);
                using StreamReader sr = new(fileStream);
                byte[] rawContent = new byte[fileStream.Length];
                var task2 = fileStream.ReadAsync(rawContent).AsTask();

                // Both reads must finish before decryption, because the key bytes and the
                // protected data are used together.
                Task.WaitAll(task, task2);

                var certResult = certificateService.GetCertificate(cameraConfiguration.CertConfig);
                if (certResult.IsError)
                {
                    return Result.Error<string, Exception>(new InvalidOperationException("Error Getting Certificate"));
                }
                var rsaPrivateKey = certResult.Ok.GetRSAPrivateKey();
                // OAEP padding with SHA-1 must match how the key file was encrypted.
                byte[] decryptedKey = rsaPrivateKey!.Decrypt(rawContent, RSAEncryptionPadding.OaepSHA1);

                // LocalMachine scope means the data can only be unprotected on the machine that
                // protected it.
                byte[] result = ProtectedData.Unprotect(task.Result, decryptedKey, DataProtectionScope.LocalMachine);

                return Result.Ok<string, Exception>(new UTF8Encoding().GetString(result));
            }
            catch (Exception ex)
            {
                // Any exception from reading, certificate lookup or decryption is returned as an
                // error result rather than thrown.
                return Result.Error<string, Exception>(ex);
            }
        });

    }

    #endregion
}
