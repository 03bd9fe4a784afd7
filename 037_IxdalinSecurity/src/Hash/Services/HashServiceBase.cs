/*
 * Implements the hashing contract once for all algorithms, with subclasses supplying only the
 * algorithm name and a factory for the framework hash object. The encoded and validating overloads
 * all route through the byte-array ComputeHash, so its argument guards apply everywhere.
 * Validation simply recomputes the digest and compares it.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

using Ixdalin.Security.Hash.Services.Contract;

namespace Ixdalin.Security.Hash.Services
{
    public abstract class HashServiceBase : IHashService
    {
        /// <inheritdoc/>
        public HashAlgorithmName AlgorithmName => GetAlgorithmName();

        #region Services

        /// <inheritdoc/>
        public byte[] ComputeHash(byte[] content)
        {
            content.ThrowIfNull(nameof(content));
            content.ThrowIfEmpty(nameof(content));
            // A new hash object is created on every call, so no hashing state carries over between
            // calls.
            return CreateHashAlgorithm().ComputeHash(content);
        }

        /// <inheritdoc/>
        public String ComputeHash(byte[] content, HashEncode encode)
        {
            // Only BASE64 and HEX are handled; any other name falls through to
            // NotSupportedException. A 32-byte SHA-256 digest becomes 44 Base64 characters or 64
            // uppercase hex characters.
            switch (encode.Name)
            {
                case nameof(HashEncode.BASE64):
                    return Convert.ToBase64String(ComputeHash(content));
                case nameof(HashEncode.HEX):
                    return Convert.ToHexString(ComputeHash(content));
            }

            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public Boolean IsHashValid(byte[] hash, byte[] content)
        {
            content.ThrowIfNull(nameof(content));
            content.ThrowIfEmpty(nameof(content));
            hash.ThrowIfNull(nameof(hash));
            hash.ThrowIfEmpty(nameof(hash));
            // Validity means byte-for-byte equality, so a digest of another length is simply
            // false.
            return ComputeHash(content).SequenceEqual(hash);
        }

        public Boolean IsHashValid(String hash, HashEncode encode, byte[] content)
        {
            switch (encode.Name)
            {
                case nameof(HashEncode.BASE64):
                    return IsHashValid(Convert.FromBase64String(hash), content);
                case nameof(HashEncode.HEX):
                    return IsHashValid(Convert.FromHexString(hash), content);
            }

            throw new NotSupportedException();
        }

        #endregion

        protected abstract HashAlgorithmName GetAlgorithmName();

        protected abstract System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm();
    }
}
