/*
 * Binds the shared hashing logic to SHA-256, reporting its algorithm name and creating a new
 * SHA-256 hasher for each 32-byte digest.
 */
using System.Security.Cryptography;

namespace Ixdalin.Security.Hash.Services
{
    public class SHA256HashService : HashServiceBase
    {
        protected override HashAlgorithmName GetAlgorithmName()
        {
            return HashAlgorithmName.SHA256;
        }

        protected override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm()
        {
            return System.Security.Cryptography.SHA256.Create();
        }
    }
}
