/*
 * Command asking for a file's embedded signature to be checked against a certificate. The short
 * constructor generates a new RequesterId.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Ixdalin.Security.Hash;

namespace Ixdalin.Security.Akka.Messages.Commands
{
    public record ValidateSignature(Guid RequesterId, X509Certificate2 Certificate, HashEncode SignatureEncode, string FilePath)
    {
        public ValidateSignature(X509Certificate2 certificate, HashEncode signatureEncode, string filePath) : this(Guid.NewGuid(), certificate, signatureEncode, filePath) { }
    }
}
