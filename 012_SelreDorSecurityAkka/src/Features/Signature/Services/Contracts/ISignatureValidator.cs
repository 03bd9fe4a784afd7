/*
 * Contract for checking a string signature against content, using either an X509 certificate or an
 * RSA instance, the hash algorithm and the signature's encoding; it takes the same inputs as
 * ISignatureCreator plus the signature.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace SelreDor.Security.Akka.Features.Signature.Services.Contracts;

public interface ISignatureValidator
{
    bool IsValidRSAStringSignature(
        string contentToValidate,
        string signature,
        HashEncode signatureEncode,
        X509Certificate2 certificate,
        HashAlgorithmName algorithmName);

    bool IsValidStringSignature(
        string contentToValidate,
        string signature,
        HashEncode signatureEncode,
        RSA algorithm,
        HashAlgorithmName algorithmName);
}
