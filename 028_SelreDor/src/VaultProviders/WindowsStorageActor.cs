/*
 * Windows storage actor that keeps each application's secret as an RSA-encrypted credential keyed
 * by application name. Storing creates a protected blob, unprotects it into key names, persists
 * RSA keys under those names and encrypts the secret. It then saves the cipher bytes together with
 * the blob. Retrieval reads the credential back and unprotects the saved blob to find the same
 * keys for decryption. Removal deletes those keys and then the credential. The handlers are static
 * and fetch their services from the actor system's resolver on each message. A failed step ends
 * the handler by throwing its exception.
 */
using System.Collections.Concurrent;
using System.Runtime.Versioning;
using Akka.Actor;
using Akka.DependencyInjection;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

namespace VaultProviders;

[SupportedOSPlatform("windows5.1.2600")]
internal class WindowsStorageActor : Storage
{
    internal const string ActorName = "WindowsStorage";

    /// <summary>
    /// The compiler picks, for each base constructor parameter, the Handle overload whose message
    /// type matches.
    /// </summary>
    public WindowsStorageActor() : base(Handle, Handle, Handle)
    {
    }
    
    private static void Handle(StoreSecret command)
    {
        var (credentialManager, entropy, cryptoServiceProvider) = Resolves();
        var credential = credentialManager.ReadCredential(command.ApplicationName);
        // A successful read means a secret already exists for this application, so storing refuses
        // rather than replacing its keys.
        if (credential.Success) throw new InvalidOperationException("Credential already exists");
        var protectedData = entropy.ProtectData();
        // The saved blob is the only record of which keys encrypted the secret. Retrieve and
        // remove unprotect it again to reach those keys.
        var resultPersist = cryptoServiceProvider.Persist(entropy.UnprotectData(protectedData));
        if (resultPersist.Success is false && resultPersist.Exception != null) throw resultPersist.Exception;
        var resultEncrypt = cryptoServiceProvider.Encrypt(command.Secret, entropy.UnprotectData(protectedData));
        if (resultEncrypt.Success is false && resultEncrypt.Exception != null) throw resultEncrypt.Exception;
        var result = credentialManager.SaveCredential(command.ApplicationName, command.UserName, resultEncrypt.Item1, protectedData);
        if (result.Success is false && result.Exception != null) throw result.Exception;
    }

    private static string Handle(RetreiveSecret command)
    {
        var (credentialManager, entropy, cryptoServiceProvider) = Resolves();
        var credential = credentialManager.ReadCredential(command.ApplicationName);
        if (credential.Success is false && credential.Exception != null) throw credential.Exception;
        // Item2 of the read credential is the stored cipher bytes, and Item3 is the protected blob
        // saved with them.
        var resultDecrypt = cryptoServiceProvider.Decrypt(credential.Item2, entropy.UnprotectData(credential.Item3));
        if (resultDecrypt.Success is false && resultDecrypt.Exception != null) throw resultDecrypt.Exception;
        return resultDecrypt.Item1;
    }

    private static void Handle(RemoveSecret command)
    {
        var (credentialManager, entropy, cryptoServiceProvider) = Resolves();
        var credential = credentialManager.ReadCredential(command.ApplicationName);
        if (credential.Success is false && credential.Exception != null) throw credential.Exception;
        // Keys are deleted before the credential. If key deletion fails, the credential remains,
        // so its blob can still locate the keys on a retry.
        var result = cryptoServiceProvider.Delete(entropy.UnprotectData(credential.Item3));
        if (result.Success is false && result.Exception != null) throw result.Exception;
        credentialManager.DeleteCredential(command.ApplicationName);
    }

    /// <summary>
    /// Context is only available while the actor is handling a message, so these static handlers
    /// can call Resolves only from inside that handling.
    /// </summary>
    private static (ICredentialManager, IEntropy, IRSACryptoServiceProvider) Resolves() =>
    (
        DependencyResolver.For(Context.System).Resolver.GetService<ICredentialManager>(),
        DependencyResolver.For(Context.System).Resolver.GetService<IEntropy>(),
        DependencyResolver.For(Context.System).Resolver.GetService<IRSACryptoServiceProvider>()
    );
}
