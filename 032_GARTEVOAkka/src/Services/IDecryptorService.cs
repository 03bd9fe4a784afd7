using System;
using System.Threading.Tasks;

namespace GARTEVO.Akka.Services;

using Ixdalin.Foundation;

/// <summary>
/// Defines methods for working with encrypted files in a service.
/// </summary>
public interface IDecryptorService
{
    /// <summary>
    /// Decrypts a file and returns its contents as a string.
    /// </summary>
    /// <param name="filePath">
    /// The path to the file to decrypt.
    /// </param>
    /// <returns>
    /// A task that returns a result object containing the decrypted file contents,
    /// or an exception if the decryption fails.
    /// </returns>
    Task<Result<string, Exception>> DecryptFileToStringAsync(string filePath);

    /// <summary>
    /// Decrypts a file and deserializes its contents to the specified type.
    /// </summary>
    /// <param name="filePath">
    /// The path to the file to decrypt.
    /// </param>
    /// <typeparam name="T">
    /// The type to deserialize the decrypted file contents to.
    /// </typeparam>
    /// <returns>
    /// A task that returns the deserialized decrypted file contents.
    /// </returns>
    Task<T> DecryptFileToObjectAsync<T>(string filePath);
}
