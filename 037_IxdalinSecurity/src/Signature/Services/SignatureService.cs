/*
 * Signs text with RSA and checks such signatures, taking the key either directly or from an X.509
 * certificate. Each public method checks its arguments, then the helpers turn the text into bytes,
 * hash them with the injected hash service, and call SignHash or VerifyHash with that service's
 * algorithm name and PKCS#1 padding. Signer and verifier must therefore use the same hash service.
 * Signatures pass in and out as Base64 or hex strings, converted by the two static helpers.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Hash.Services;
using Ixdalin.Security.Hash.Services.Contract;
using Ixdalin.Security.Signature.Services.Contract;

namespace Ixdalin.Security.Signature.Services
{
    public class SignatureService : ISignatureService
    {
        private readonly IHashService _hashService;

        /// <summary>
        /// Key size in bits below which both signing and verifying throw SecurityException; a
        /// 1024-bit key is rejected and a 2048-bit key is accepted.
        /// </summary>
        private const int MinimumKeyLength = 2048;

        /// <summary>
        /// PKCS#1 v1.5 padding, used identically for SignHash and VerifyHash; a signature made with
        /// other padding will not verify.
        /// </summary>
        private readonly RSASignaturePadding _rsaSignaturePadding = RSASignaturePadding.Pkcs1;

        public SignatureService(IHashService hashService)
        {
            _hashService = hashService;
        }

        /// <summary>
        /// Builds a SignatureService around the SHA-512 hash service from HashServiceFactory; the
        /// SHA-256 variant below differs only in the algorithm passed.
        /// </summary>
        public static ISignatureService CreateSHA512HashService()
        {
            HashServiceFactory factory = new();
            return new SignatureService(factory.CreateHashService(HashAlgorithm.SHA512));
        }

        public static ISignatureService CreateSHA256HashService()
        {
            HashServiceFactory factory = new();
            return new SignatureService(factory.CreateHashService(HashAlgorithm.SHA256));
        }

        #region Services

        /// <inheritdoc/>
        public String GetRSASignatureAsString(String contentToSign, HashEncode signatureEncode, X509Certificate2 certificate)
        {
            // Null, empty or whitespace-only text is rejected before any key is touched.
            if (String.IsNullOrWhiteSpace(contentToSign))
            {
                throw new ArgumentException(nameof(contentToSign));
            }

            certificate.ThrowIfNull(nameof(certificate));
            // The signature is as long as the key: a 2048-bit key yields 256 bytes, which encode
            // to 344 Base64 or 512 hex characters.
            return ConvertToString(GetSignature(contentToSign, certificate), signatureEncode);
        }

        /// <inheritdoc/>
        public String GetSignatureAsString(String contentToSign, HashEncode signatureEncode, RSA algorithm)
        {
            if (String.IsNullOrWhiteSpace(contentToSign))
            {
                throw new ArgumentException(nameof(contentToSign));
            }

            algorithm.ThrowIfNull(nameof(algorithm));
            return ConvertToString(GetSignature(contentToSign, algorithm), signatureEncode);
        }

        /// <inheritdoc/>
        public Boolean IsValidRSAStringSignature(String contentToValidate, String signature, HashEncode signatureEncode, X509Certificate2 certificate)
        {
            if (String.IsNullOrWhiteSpace(contentToValidate))
            {
                throw new ArgumentException(nameof(contentToValidate));
            }

            if (String.IsNullOrWhiteSpace(signature))
            {
                throw new ArgumentException(nameof(signature));
            }

            certificate.ThrowIfNull(nameof(certificate));
            // Malformed Base64 or hex surfaces as a FormatException from the conversion rather
            // than a false result.
            byte[] signatureBytes = ConvertToBytes(signature, signatureEncode);
            return TryValidate(contentToValidate, signatureBytes, certificate);
        }

        /// <inheritdoc/>
        public Boolean IsValidStringSignature(String contentToValidate, String signature, HashEncode signatureEncode, RSA algorithm)
        {
            if (String.IsNullOrWhiteSpace(contentToValidate))
            {
                throw new ArgumentException(nameof(contentToValidate));
            }

            if (String.IsNullOrWhiteSpace(signature))
            {
                throw new ArgumentException(nameof(signature));
            }

            algorithm.ThrowIfNull(nameof(algorithm));
            byte[] signatureBytes = ConvertToBytes(signature, signatureEncode);
            return TryValidate(contentToValidate, signatureBytes, algorithm);
        }

        #endregion

        #region Helpers

        private Byte[] GetSignature(String content, X509Certificate2 certificate)
        {
            // GetRSAPrivateKey yields null when the certificate has no RSA private key, and that
            // case becomes an InvalidOperationException here.
            RSA? privateKey = RSACertificateExtensions.GetRSAPrivateKey(certificate);

            if (privateKey == null)
            {
                throw new InvalidOperationException("The provided certificate doesn't contain a private key.");
            }

            return GetSignature(content, privateKey);
        }

        private Byte[] GetSignature(String content, RSA algorithm)
        {
            if (algorithm.KeySize < MinimumKeyLength)
            {
                throw new System.Security.SecurityException("A weak algorithm is used (insufficient key length or weak hash algorithm)");
            }

            // Encoding.Default (UTF-8 on .NET Core and later) produces the bytes that are hashed;
            // verification uses the same encoding, so both sides see identical bytes.
            Byte[] clearMessage = Encoding.Default.GetBytes(content);
            byte[] hashedMessage = _hashService.ComputeHash(clearMessage);
            // SignHash signs the precomputed digest. The name passed must match the hash service's
            // algorithm, because PKCS#1 v1.5 embeds the algorithm identifier in the signature.
            return algorithm.SignHash(hashedMessage, _hashService.AlgorithmName, _rsaSignaturePadding);
        }

        private Boolean TryValidate(String content, Byte[] signatureString, X509Certificate2 certificate)
        {
            RSA? rsaCert = certificate.PublicKey.Key as RSA;

            // A fresh RSA instance serves as the reference: if the certificate key reports a
            // different key exchange algorithm, verification stops with NotSupportedException.
            if (RSA.Create().KeyExchangeAlgorithm != certificate.PublicKey.Key.KeyExchangeAlgorithm)
            {
                throw new NotSupportedException("The algorithm of type " + certificate.PublicKey.Key.GetType().Name + " used in the certificate is not supported.");
            }

            var isValid = TryValidate(content, signatureString, rsaCert);

            return isValid;
        }

        private Boolean TryValidate(String content, Byte[] signatureString, RSA algorithm)
        {
            // The minimum key size from signing is enforced on the verifying key as well.
            if (algorithm.KeySize < MinimumKeyLength)
            {
                throw new System.Security.SecurityException("A weak algorithm is used (insufficient key length or weak hash algorithm)");
            }

            Byte[] clearMessage = Encoding.Default.GetBytes(content);
            byte[] hashedMessage = _hashService.ComputeHash(clearMessage);
            // The signature is checked against the digest computed here, with the same algorithm
            // name and padding used for signing; a mismatch returns false rather than throwing.
            return algorithm.VerifyHash(
                hashedMessage,
                signatureString,
                _hashService.AlgorithmName,
                _rsaSignaturePadding);
        }

        /// <summary>
        /// Reverses ConvertToString; names other than BASE64 and HEX throw NotSupportedException.
        /// </summary>
        private static Byte[] ConvertToBytes(String content, HashEncode encode)
        {
            switch (encode.Name)
            {
                case nameof(HashEncode.BASE64):
                    return Convert.FromBase64String(content);
                case nameof(HashEncode.HEX):
                    return Convert.FromHexString(content);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Convert.ToHexString emits uppercase, and Convert.FromHexString accepts either case, so
        /// hex round trips succeed.
        /// </summary>
        private static String ConvertToString(Byte[] content, HashEncode encode)
        {
            switch (encode.Name)
            {
                case nameof(HashEncode.BASE64):
                    return Convert.ToBase64String(content);
                case nameof(HashEncode.HEX):
                    return Convert.ToHexString(content);
            }

            throw new NotSupportedException();
        }

        #endregion
    }
}
