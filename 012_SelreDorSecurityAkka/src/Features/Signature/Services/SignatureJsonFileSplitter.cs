using Newtonsoft.Json.Linq;

using SelreDor.Security.Akka.Features.Signature.Services.Contracts;

namespace SelreDor.Security.Akka.Features.Signature.Services;

/// <summary>
/// Implementation of <see cref="ISignatureFileSplitter"/> for json.
/// </summary>
public class SignatureJsonFileSplitter : ISignatureFileSplitter
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    /// <exception cref="InvalidDataException"></exception>
    public (string ContentWithoutSignature, string Signature) Split(string contentWithSignature)
    {
        // Throws on invalid JSON or when the root is not an object.
        var jObject = JObject.Parse(contentWithSignature);

        // To be compatible with the old way signing the json we have two way to place the signature in the json file
        // Since 0.3.0 the new way is to place the signature at the start of the json file period. All files with the
        // old signature are still valid.
        string preferedKey = "Signature";
        // The capital key wins; lowercase is read only when the capital one is missing, null or
        // empty.
        string? signature = (string?)jObject[preferedKey];
        if (string.IsNullOrEmpty(signature))
        {
            preferedKey = "signature";
            signature = (string?)jObject[preferedKey];

            if (string.IsNullOrEmpty(signature))
            {
                // Reached only when both spellings are missing, null or empty.
                throw new InvalidDataException(exceptionMessage);
            }
        }

        // Removes only the key that supplied the signature; the other spelling, if present, stays
        // in the content.
        jObject.Remove(preferedKey);

        // The content is re-serialized and indented, not cut out of the original text.
        return (ContentWithoutSignature: jObject.ToString(), Signature: signature);
    }

    private readonly string exceptionMessage = "There is no signature tag in the json file. This has to be already in and the data of the tag will be replaced during signing with this program";
}
