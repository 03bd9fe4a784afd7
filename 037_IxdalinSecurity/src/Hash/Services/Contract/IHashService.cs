/*
 * Declares the hashing contract: raw or Base64/hex-encoded digests of byte content, and checks
 * that a given digest matches content.
 */
using System;
using System.Security.Cryptography;

namespace Ixdalin.Security.Hash.Services.Contract
{
    public interface IHashService
    {
        HashAlgorithmName AlgorithmName { get; }

        byte[] ComputeHash(byte[] content);

        string ComputeHash(byte[] content, HashEncode encode);

        bool IsHashValid(byte[] hash, byte[] content);

        public bool IsHashValid(String hash, HashEncode encode, byte[] content);
    }
}
