/*
 * Contract for separating signed text from its signature and returning both parts.
 */
namespace Ixdalin.Security.Akka.Services.Contract
{
    public interface  ISignatureFileSplitter
    {
        (string fileContent, string signature) Split(string contentWithSignature);
    }
}
