/*
 * Command asking for content to be checked against an expected hash. The shorter constructors
 * generate a fresh RequesterId, and the two-argument one assumes SHA256 with Base64 encoding.
 */
using System;
using Ixdalin.Security.Hash;

namespace Ixdalin.Security.Akka.Messages.Commands
{
    public record ValidateHash(Guid RequesterId, byte[] Content, string Hash, HashAlgorithm Algorithm, HashEncode Type)
    {
        public ValidateHash(byte[] content, string hash) : this(Guid.NewGuid(), content, hash, HashAlgorithm.SHA256, HashEncode.BASE64) { }    

        public ValidateHash(byte[] content, string hash, HashAlgorithm algorithm, HashEncode type) : this(Guid.NewGuid(), content, hash, algorithm, type) { }
    }

}
