/*
 * Splits a signed JSON document into the signed text and the signature. It reads the Signature
 * property, or the lowercase signature when the first is empty or absent, then removes that
 * property and reserializes the remainder.
 */
using Ixdalin.Security.Akka.Services.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace Ixdalin.Security.Akka.Services
{
    public class SignatureJsonFileSplitter : ISignatureFileSplitter
    {
        private string exceptionMessage = "There is no signature tag in the json file. This has to be already in and the data of the tag will be replaced during signing with this program";

        public (string fileContent, string signature) Split(string contentWithSignature)
        {
            JObject json = JObject.Parse(contentWithSignature);
            string? trimmedContent = null;
            string propToRemove = "Signature";
            // The lowercase name is tried only when this value is null or empty. If neither name
            // yields a value, an InvalidDataException is thrown.
            string? signature = (string?)json[propToRemove];
            if (string.IsNullOrEmpty(signature))
            {
                propToRemove = "signature";
                signature = (string?)json[propToRemove];

                if (string.IsNullOrEmpty(signature))
                {
                    throw new InvalidDataException(exceptionMessage);
                }
            }
            json.Remove(propToRemove);
            // The returned content is Newtonsoft's indented reserialization, not the original
            // text. For example, {"a":1,"Signature":"x"} yields an indented object holding only a,
            // with x as the signature.
            trimmedContent = json.ToString();
            return (trimmedContent, signature);
        }
    }
}
