using System;
using System.IO;
using System.Security.Cryptography;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace SelreDor.Security.Akka.Features.Hash.Services.Contracts;
/// <summary>
/// Contract for the hash services. Only SHA256 and SHA512 are mapped: CreateHashService builds
/// instances directly, and RetrieveHashService returns the interface type for the container. Any
/// other algorithm name, such as SHA1, throws NotSupportedException, and adding an algorithm needs
/// a branch in both. SHA256 gives 32 bytes (44 Base64 or 64 hex characters), and SHA512 gives 64
/// bytes (88 Base64 or 128 hex characters).
/// </summary>
public interface IHashService
{
    // Propriedade que retorna o nome do algoritmo de hash.
    HashAlgorithmName AlgorithmName { get; }

    // Calcula o hash de um array de bytes e retorna como string no formato especificado (BASE64 ou HEX).
    string ComputeHash(byte[] content, HashEncode encode);

    // Calcula o hash de um stream e retorna como string no formato especificado (BASE64 ou HEX).
    string ComputeHash(Stream stream, HashEncode encode);

    // Calcula o hash de um array de bytes e retorna como array de bytes.
    byte[] ComputeHash(byte[] content);

    // Calcula o hash de um stream e retorna como array de bytes.
    byte[] ComputeHash(Stream stream);

    // Verifica se um hash em bytes corresponde ao hash do conteúdo.
    bool IsHashValid(byte[] hash, byte[] content);

    // Verifica se um hash em bytes corresponde ao hash do stream.
    bool IsHashValid(byte[] hash, Stream stream);

    // Verifica se um hash em string (base64 ou hex) corresponde ao hash do conteúdo.
    bool IsHashValid(string hash, HashEncode encode, byte[] content);

    // Verifica se um hash em string (base64 ou hex) corresponde ao hash do stream.
    bool IsHashValid(string hash, HashEncode encode, Stream stream);

    // Verifica se dois hashes em string (base64 ou hex) são iguais.
    bool IsHashValid(string hash, HashEncode encode, string hashCompare);

    // Método estático interno para criar uma instância do serviço de hash correspondente ao algoritmo informado.
    internal static IHashService CreateHashService(HashAlgorithmName hashAlgorithmName)
    {
        // Verifica se o algoritmo informado é SHA256.
        if (HashAlgorithmName.SHA256.Equals(hashAlgorithmName))
            // Retorna uma nova instância do serviço SHA256.
            return new SHA256HashService();

        // Verifica se o algoritmo informado é SHA512.
        if (HashAlgorithmName.SHA512.Equals(hashAlgorithmName))
            // Retorna uma nova instância do serviço SHA512.
            return new SHA512HashService();

        // Se o algoritmo não for suportado, lança exceção.
        throw new NotSupportedException();
    }

    // Método estático interno para retornar o tipo da interface do serviço de hash correspondente ao algoritmo informado.
    internal static Type RetrieveHashService(HashAlgorithmName hashAlgorithmName)
    {
        // Verifica se o algoritmo informado é SHA256.
        if (HashAlgorithmName.SHA256.Equals(hashAlgorithmName))
            // Retorna o tipo da interface para SHA256.
            return typeof(IHashServiceSHA256);

        // Verifica se o algoritmo informado é SHA512.
        if (HashAlgorithmName.SHA512.Equals(hashAlgorithmName))
            // Retorna o tipo da interface para SHA512.
            return typeof(IHashServiceSHA512);

        // Se o algoritmo não for suportado, lança exceção.
        throw new NotSupportedException();
    }
}
