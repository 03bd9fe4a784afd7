/*
 * Joins signature creation and validation into one contract, implemented by SignatureService.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Ixdalin.Security.Hash;

namespace Ixdalin.Security.Signature.Services.Contract
{
    public interface ISignatureService : ISignatureCreator, ISignatureValidator 
    {
    }
}
