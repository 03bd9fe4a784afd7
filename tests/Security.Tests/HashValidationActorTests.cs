/*
 * Sends bytes with an expected hex digest to the hash validation actor and checks its
 * HashValidated reply: valid for their SHA-256 digest, invalid for a digest of another algorithm.
 * The random bytes go through a temp file, which is deleted in finally.
 */
using System.Security.Cryptography;
using Akka.Actor;
using Akka.TestKit.Xunit2;
using Ixdalin.Security.Akka.Actors;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Hash.Services;

namespace Security.Tests;

/// <summary>
/// 006's HashValidationActor as the UI's older validators ask it: ValidateHash(bytes, hash, SHA256, HEX), with
/// the UI's HashServiceFactory.
/// </summary>
public class HashValidationActorTests : TestKit
{
    [Fact]
    public void A_hash_of_a_file_in_HEX_validates_and_a_wrong_one_does_not()
    {
        var file = Path.Combine(Path.GetTempPath(), $"hashed-{Guid.NewGuid():N}.bin");
        File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(4096));
        try
        {
            var bytes = File.ReadAllBytes(file);
            var actor = Sys.ActorOf(HashValidationActor.CreateProps(new HashServiceFactory()));

            var message = new ValidateHash(bytes, Convert.ToHexString(SHA256.HashData(bytes)), Ixdalin.Security.HashAlgorithm.SHA256, HashEncode.HEX);
            actor.Tell(message);
            // The reply is compared by value, so it must echo the request's RequesterId along with
            // true.
            Assert.Equal(new HashValidated(message.RequesterId, true), ExpectMsg<HashValidated>());

            // A SHA-512 digest is 128 hex characters against SHA-256's 64, so under SHA256 it can
            // never match.
            actor.Tell(new ValidateHash(bytes, Convert.ToHexString(SHA512.HashData(bytes)), Ixdalin.Security.HashAlgorithm.SHA256, HashEncode.HEX));
            Assert.False(ExpectMsg<HashValidated>().IsValid);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
