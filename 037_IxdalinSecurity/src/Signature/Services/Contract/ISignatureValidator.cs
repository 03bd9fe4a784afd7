using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Ixdalin.Security.Hash;

namespace Ixdalin.Security.Signature.Services.Contract
{
    /// <summary>
    /// A genuine signature only verifies with the same hash algorithm, padding and text encoding
    /// used to sign it. In SignatureService a signature string that doesn't decode in the given
    /// encoding throws FormatException rather than returning false.
    /// </summary>
    public interface ISignatureValidator
    {
        /// <summary>
        /// Validates the authenticity of a RSA signature.
        /// </summary>
        /// <param name="contentToValidate">The content to validate.</param>
        /// <param name="signature">The signature to validate.</param>
        /// <param name="signatureEncode">the signature encoding</param>
        /// <param name="certificate">The certificate to use to validate the RSA signature.</param>
        /// <returns>True if the signature is valid, false if it is not.</returns>
        Boolean IsValidRSAStringSignature(String contentToValidate, String signature, HashEncode signatureEncode, X509Certificate2 certificate);

        /// <summary>
        /// Validates the authenticity of a binary signature.
        /// </summary>
        /// <param name="contentToValidate">The content to validate.</param>
        /// <param name="signature">The signature to validate.</param>
        /// <param name="signatureEncode">the signature encoding</param>
        /// <param name="algorithm">The algorithm that generated the original signature.</param>
        /// <returns>True if the signature is valid, false if it is not.</returns>
        Boolean IsValidStringSignature(String contentToValidate, String signature, HashEncode signatureEncode, RSA algorithm);
    }
}
