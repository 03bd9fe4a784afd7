using System;
using System.Security.Cryptography;

using Ixdalin.Foundation;

namespace Ixdalin.Security
{
    /// <summary>
    /// Variant of the SHA cryptographic hash algorithm.
    /// </summary>
    public class HashAlgorithm : Enumeration
    {
        /// <summary>
        /// Empty constructor required for serialization.
        /// </summary>
        public HashAlgorithm()
        {
        }

        /// <summary>
        /// Private so that new named variants can only be declared here. HashServiceFactory selects
        /// by Name, so renaming SHA256 or SHA512 breaks its lookup.
        /// </summary>
        private HashAlgorithm(int value, String name) : base(value, name)
        {
        }

        /// <summary>
        /// SHA-256 hash (256 bits).
        /// </summary>
        public static readonly HashAlgorithm SHA256 = new(0, nameof(SHA256));

        /// <summary>
        /// SHA-512 hash (512 bits).
        /// </summary>
        public static readonly HashAlgorithm SHA512 = new(1, nameof(SHA512));
    }
}
