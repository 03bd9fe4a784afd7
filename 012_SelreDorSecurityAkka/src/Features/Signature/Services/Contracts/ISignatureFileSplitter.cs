/*
 * Contract that splits signed content into its body and signature parts.
 */
namespace SelreDor.Security.Akka.Features.Signature.Services.Contracts;

public interface ISignatureFileSplitter
{
    (string ContentWithoutSignature, string Signature) Split(string contentWithSignature);
}
