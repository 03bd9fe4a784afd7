// Stand-in for System.Security.Cryptography.ProtectedData (the Windows Data Protection API, DPAPI),
// which throws PlatformNotSupportedException off Windows. It really protects data: AES-GCM with a
// random 256-bit key kept in a key file of this machine (one per scope, created on first use), the
// optional entropy bound in as associated data, so unprotecting needs the same key file and entropy.
// Key folder: the DATAPROTECTION_KEY_DIR environment variable, else the local application data folder.
namespace System.Security.Cryptography;

public enum DataProtectionScope
{
    CurrentUser,
    LocalMachine
}

public static class ProtectedData
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(userData);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        var result = new byte[NonceSize + TagSize + userData.Length];
        using var aes = new AesGcm(GetKey(scope), TagSize);
        aes.Encrypt(nonce, userData, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize), optionalEntropy);
        nonce.CopyTo(result, 0);
        return result;
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(encryptedData);
        if (encryptedData.Length < NonceSize + TagSize)
            throw new CryptographicException("The data is not protected data.");
        var result = new byte[encryptedData.Length - NonceSize - TagSize];
        using var aes = new AesGcm(GetKey(scope), TagSize);
        aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
            encryptedData.AsSpan(NonceSize, TagSize), result, optionalEntropy);
        return result;
    }

    private static byte[] GetKey(DataProtectionScope scope)
    {
        var folder = Environment.GetEnvironmentVariable("DATAPROTECTION_KEY_DIR");
        if (string.IsNullOrEmpty(folder))
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DataProtection");
        var keyFile = Path.Combine(folder, $"{scope}.key");
        if (!File.Exists(keyFile))
        {
            Directory.CreateDirectory(folder);
            try
            {
                using var stream = new FileStream(keyFile, FileMode.CreateNew, FileAccess.Write);
                stream.Write(RandomNumberGenerator.GetBytes(32));
            }
            catch (IOException) when (File.Exists(keyFile))
            {
                // Another process made the key first; use that one.
            }
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(keyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }
        return File.ReadAllBytes(keyFile);
    }
}
