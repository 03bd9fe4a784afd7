/*
 * Maps a HashAlgorithm value to a hash service by its name. SHA256 and SHA512 are supported, and
 * any other name throws NotSupportedException. Each call returns a new instance.
 */
using System;

using Ixdalin.Security.Hash.Services.Contract;

namespace Ixdalin.Security.Hash.Services
{
    public class HashServiceFactory : IHashServiceFactory
    {
        /// <inheritdoc/>
        public IHashService CreateHashService(HashAlgorithm algorithm)
        {
            switch (algorithm.Name)
            {
                case nameof(HashAlgorithm.SHA256):
                    return new SHA256HashService();
                case nameof(HashAlgorithm.SHA512):
                    return new SHA512HashService();
            }

            throw new NotSupportedException();
        }
    }
}
