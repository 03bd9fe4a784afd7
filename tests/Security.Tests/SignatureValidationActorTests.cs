/*
 * Drives the signature validation actor directly from the TestKit, building it with a SHA-256
 * signature service, a JSON file splitter and the real file system. One test signs a JSON file and
 * expects it to validate until one byte changes. The other writes the same content with no
 * Signature property and expects an invalid reply that names the file.
 */
using System.IO.Abstractions;
using Akka.Actor;
using Akka.TestKit.Xunit2;
using Ixdalin.Security.Akka.Actors;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Akka.Services;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Signature.Services;

namespace Security.Tests;

/// <summary>
/// 006's SignatureValidationActor as 051's IntegrityActor uses it: made with the Commander's services
/// (SignatureService.CreateSHA256HashService, SignatureJsonFileSplitter, FileSystem.File) and asked with
/// ValidateSignature(certificate, BASE64, file).
/// </summary>
public class SignatureValidationActorTests : TestKit
{
    [Fact]
    public void A_signed_json_file_validates_and_fails_once_a_byte_changes()
    {
        var certificate = SignedJson.CreateCertificate();
        var content = SignedJson.Content();
        // Signs content.ToString(), the indented JSON the splitter hands back once the Signature
        // property is removed.
        var signature = SignatureService.CreateSHA256HashService().GetRSASignatureAsString(content.ToString(), HashEncode.BASE64, certificate);
        var file = SignedJson.Write(content, signature);
        var actor = Sys.ActorOf(SignatureValidationActor.CreateProps(SignatureService.CreateSHA256HashService(), new SignatureJsonFileSplitter(), new FileSystem().File));
        try
        {
            // Only the public certificate is given, so verification must work without the private
            // key.
            var message = new ValidateSignature(SignedJson.PublicOnly(certificate), HashEncode.BASE64, file);
            actor.Tell(message);
            var validated = ExpectMsg<SignatureValidated>();
            Assert.Equal(message.RequesterId, validated.RequesterId);
            Assert.True(validated.IsValid);

            SignedJson.Tamper(file);
            actor.Tell(new ValidateSignature(SignedJson.PublicOnly(certificate), HashEncode.BASE64, file));
            Assert.False(ExpectMsg<SignatureValidated>().IsValid);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void A_file_without_signature_is_answered_invalid()
    {
        var file = Path.Combine(Path.GetTempPath(), $"unsigned-{Guid.NewGuid():N}.json");
        // Written straight from the content, so the file has no Signature property at all.
        File.WriteAllText(file, SignedJson.Content().ToString());
        var actor = Sys.ActorOf(SignatureValidationActor.CreateProps(SignatureService.CreateSHA256HashService(), new SignatureJsonFileSplitter(), new FileSystem().File));
        try
        {
            // A fresh certificate is enough here, since with no signature present the result
            // should be invalid whatever the key.
            var message = new ValidateSignature(SignedJson.PublicOnly(SignedJson.CreateCertificate()), HashEncode.BASE64, file);
            actor.Tell(message);
            var validated = ExpectMsg<SignatureValidated>();
            // A tuple comparison checks requester, result and path in one assertion.
            Assert.Equal((message.RequesterId, false, file), (validated.RequesterId, validated.IsValid, validated.FilePath));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
