/*
 * Runs signature and hash validation through the security manager actor taken from the host's
 * Akka.Hosting registry, with every Ask bounded by a ten-second timeout. xUnit makes a class
 * instance per test, so each test starts its own host in InitializeAsync and stops it in
 * DisposeAsync. Each test writes its own temp file and deletes it in finally. The signature test
 * checks that tampering flips the result. The hash test covers Base64 from bytes, lower-case hex
 * from a stream, SHA-512, and a flipped bit.
 */
using System.IO.Abstractions;
using System.Security.Cryptography;
using Akka.Actor;
using Akka.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Signature.Services.Contracts;
using SelreDor.Security.Akka.Windows.Configurations;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace Security.Tests;

/// <summary>
/// 012's security manager as the UI gets it: services as 071 and 057 register them
/// (FileSystem.File, ConfigureServiceCollectionSecurityManagerWindows), actors as 057 registers them
/// (ConfigureActorRegistrySecurityWindows), asked through the registry's ISecurityManager as 058 asks it.
/// </summary>
public class SecurityManagerTests : IAsyncLifetime
{
    /// <summary>
    /// A missing reply makes Ask throw after this time, so a test fails rather than hangs.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private IHost Host { get; set; } = null!;

    private IServiceProvider Provider => Host.Services;

    /// <summary>
    /// Looked up on each use, so it always comes from the Host set in InitializeAsync.
    /// </summary>
    private IActorRef SecurityManager => Provider.GetRequiredService<Akka.Hosting.ActorRegistry>().Get<ISecurityManager>();

    public async Task InitializeAsync() => Host = await SecurityHost.StartAsync();

    public Task DisposeAsync() => SecurityHost.StopAsync(Host);

    [Fact]
    public async Task A_signed_json_file_validates_and_fails_once_a_byte_changes()
    {
        var certificate = SignedJson.CreateCertificate();
        var content = SignedJson.Content();
        // Signs content.ToString(), the indented text the file holds once its Signature property
        // is taken out.
        var signature = Provider.GetRequiredService<ISignatureService>()
            .GetRSASignatureAsString(content.ToString(), HashEncode.BASE64, certificate, HashAlgorithmName.SHA256);
        var file = SignedJson.Write(content, signature);
        try
        {
            // The command carries only the certificate's public part, as a validator reading it
            // from a store would have.
            var command = new ValidateSignatureCommand(SignedJson.PublicOnly(certificate), HashEncode.BASE64, file, HashAlgorithmName.SHA256);
            var validated = await SecurityManager.Ask<SignatureValidatedEvent>(command, Timeout);
            Assert.Equal(command.CorrelationId, validated.CorrelationId);
            // Reference identity: the event carries the very command it answers, not a copy.
            Assert.Same(command, validated.Reference);
            Assert.True(validated.Success);

            // Changes the version's last digit in the file, so the same signature and certificate
            // must now fail.
            SignedJson.Tamper(file);
            command = new ValidateSignatureCommand(SignedJson.PublicOnly(certificate), HashEncode.BASE64, file, HashAlgorithmName.SHA256);
            Assert.False((await SecurityManager.Ask<SignatureValidatedEvent>(command, Timeout)).Success);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public async Task A_hash_of_a_file_validates_in_BASE64_from_bytes_and_in_HEX_from_a_stream()
    {
        var file = Path.Combine(Path.GetTempPath(), $"hashed-{Guid.NewGuid():N}.bin");
        File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(4096));
        try
        {
            var bytes = File.ReadAllBytes(file);
            var sha256 = SHA256.HashData(bytes);

            var byteCommand = ValidateHashCommandByte.Create(bytes, Convert.ToBase64String(sha256), HashAlgorithmName.SHA256, HashEncode.BASE64);
            var byteResult = await SecurityManager.Ask<HashValidatedEvent>(byteCommand, Timeout);
            Assert.Equal(byteCommand.CorrelationId, byteResult.CorrelationId);
            Assert.True(byteResult.Success);

            // Download metadata gives hex in lower case; the HEX comparison ignores case.
            await using (var stream = File.OpenRead(file))
            {
                // The stream is disposed only after the reply arrives, since the actor reads it
                // while the Ask is pending.
                var streamCommand = ValidateHashCommandStream.Create(stream, Convert.ToHexString(sha256).ToLowerInvariant(), HashAlgorithmName.SHA256, HashEncode.HEX);
                Assert.True((await SecurityManager.Ask<HashValidatedEvent>(streamCommand, Timeout)).Success);
            }

            // Upper-case hex from ToHexString with SHA512 as the algorithm, so both algorithm and
            // case differ from the earlier checks.
            var sha512 = ValidateHashCommandByte.Create(bytes, Convert.ToHexString(SHA512.HashData(bytes)), HashAlgorithmName.SHA512, HashEncode.HEX);
            Assert.True((await SecurityManager.Ask<HashValidatedEvent>(sha512, Timeout)).Success);

            // Flips the lowest bit of the first byte while the expected digest stays the one for
            // the original bytes, so validation must fail.
            bytes[0] ^= 1;
            var changed = ValidateHashCommandByte.Create(bytes, Convert.ToBase64String(sha256), HashAlgorithmName.SHA256, HashEncode.BASE64);
            Assert.False((await SecurityManager.Ask<HashValidatedEvent>(changed, Timeout)).Success);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
