using Ixdalin.Foundation;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace GARTEVO.Akka.Services.Interfaces;

/// <summary>
/// The object form throws on failure, while the string form returns the failure as an error Result.
/// </summary>
public interface IDecryptorService
{
    /// <summary>
    /// Decrypt a exported file to an Object
    /// </summary>
    Task<T> DecryptFileToObjectAsync<T>(string filePath);

    /// <summary>
    /// Decrypt a exported file to string
    /// </summary>
    Task<Result<string, System.Exception>> DecryptFileToStringAsync(string filePath);
}
