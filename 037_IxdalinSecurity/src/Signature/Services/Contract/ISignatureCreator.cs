using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Ixdalin.Security.Hash;

namespace Ixdalin.Security.Signature.Services.Contract
{
    /// <summary>
    /// The returned string holds the raw signature in the chosen encoding, and its length follows
    /// the key size. A 2048-bit key yields 256 bytes, which is 344 Base64 or 512 hex characters.
    /// </summary>
    public interface ISignatureCreator
    {
        /// <summary>
        /// Creates an RSA signature over the specified content using the given certificate.
        /// </summary>
        /// <param name="contentToSign">The content to sign.</param>
        /// <param name="signatureEncode">the signature encoding</param>
        /// <param name="certificate">Certificate whose private key will be used to generate the signature.</param>
        /// <returns>The generated signature.</returns>
        String GetRSASignatureAsString(String contentToSign, HashEncode signatureEncode, X509Certificate2 certificate);

        /// <summary>
        /// Creates an RSA signature over the specified content using the given algorithm.
        /// </summary>
        /// <param name="contentToSign">The content to sign.</param>
        /// <param name="signatureEncode">the signature encoding</param>
        /// <param name="algorithm">Algorithm that will be used to generate the signature.</param>
        /// <returns>The generated signature.</returns>
        String GetSignatureAsString(String contentToSign, HashEncode signatureEncode, RSA algorithm);
    }
}
