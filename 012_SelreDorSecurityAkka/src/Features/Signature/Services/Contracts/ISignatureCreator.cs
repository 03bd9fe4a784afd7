/*
 * Contract for producing a string signature over text, from either an X509 certificate or a given
 * RSA instance, with the caller choosing the hash algorithm and output encoding.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace SelreDor.Security.Akka.Features.Signature.Services.Contracts;

public interface ISignatureCreator
{
    string GetRSASignatureAsString(
        string contentToSign,
        HashEncode signatureEncode,
        X509Certificate2 certificate,
        HashAlgorithmName algorithmName);

    string GetSignatureAsString(
        string contentToSign,
        HashEncode signatureEncode,
        RSA algorithm,
        HashAlgorithmName algorithmName);
}
