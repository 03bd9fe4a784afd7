using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Features.Hash.Services;
/// <summary>
/// Classe abstrata base para serviços de hash.
/// Fornece uma estrutura comum para todos os serviços de hash.
/// </summary>
internal abstract class HashServiceBase
    // Implementa a interface IHashService, garantindo que todas as subclasses tenham os métodos definidos na interface.
    : IHashService
{
    // Propriedade que retorna o nome do algoritmo de hash.
    // Cada subclasse deve implementar esse método para fornecer o algoritmo específico.
    public HashAlgorithmName AlgorithmName => GetAlgorithmName();

    // Método abstrato para ser implementado pelas subclasses.
    // Serve para retornar o nome do algoritmo de hash específico (exemplo: SHA256, SHA512, etc).
    protected abstract HashAlgorithmName GetAlgorithmName();

    // Método abstrato para criar a instância do algoritmo de hash.
    // Cada subclasse deve implementar como será criado o algoritmo de hash específico.
    protected abstract HashAlgorithm CreateHashAlgorithm();

    // Calcula o hash de um array de bytes usando o algoritmo definido na subclasse.
    public byte[] ComputeHash(byte[] content)
    {
        // Lança exceção se o parâmetro for nulo.
        ArgumentNullException.ThrowIfNull(content, nameof(content));
        // Lança exceção se o conteúdo for vazio.
        if (content.Length is 0)
            throw new ArgumentNullException(nameof(content), "Content cannot be empty");

        // Cria a instância do algoritmo de hash e retorna o hash do conteúdo.
        return CreateHashAlgorithm().ComputeHash(content);
    }

    // Calcula o hash de um stream de dados usando o algoritmo definido na subclasse.
    public byte[] ComputeHash(Stream stream)
    {
        // Lança exceção se o stream for nulo.
        ArgumentNullException.ThrowIfNull(stream, nameof(stream));

        // Cria a instância do algoritmo de hash e retorna o hash do stream.
        return CreateHashAlgorithm().ComputeHash(stream);
    }

    // Calcula o hash de um array de bytes e retorna como string, com possibilidade de converter para base64 ou hex.
    public string ComputeHash(byte[] content, HashEncode encode)
    {
        // Faz um switch para verificar o tipo de encode desejado (BASE64 ou HEX).
        return encode switch
        {
            // Converte o hash para Base64.
            HashEncode.BASE64 => Convert.ToBase64String(ComputeHash(content)),
            // Converte o hash para Hex.
            HashEncode.HEX => Convert.ToHexString(ComputeHash(content)),
            // Lança exceção se o tipo de encode não for suportado.
            _ => throw new NotSupportedException()
        };
    }

    // Calcula o hash de um stream e retorna como string, com possibilidade de converter para base64 ou hex.
    public string ComputeHash(Stream stream, HashEncode encode)
    {
        // Faz um switch para verificar o tipo de encode desejado (BASE64 ou HEX).
        return encode switch
        {
            // Converte o hash para Base64.
            HashEncode.BASE64 => Convert.ToBase64String(ComputeHash(stream)),
            // Converte o hash para Hex.
            HashEncode.HEX => Convert.ToHexString(ComputeHash(stream)),
            // Lança exceção se o tipo de encode não for suportado.
            _ => throw new NotSupportedException()
        };
    }

    // Verifica se um hash em bytes corresponde ao hash do conteúdo.
    public bool IsHashValid(byte[] hash, byte[] content)
        // Compara o hash calculado com o hash recebido.
        => ComputeHash(content).SequenceEqual(hash);

    // Verifica se um hash em bytes corresponde ao hash do stream.
    public bool IsHashValid(byte[] hash, Stream stream)
        // Compara o hash calculado com o hash recebido.
        => ComputeHash(stream).SequenceEqual(hash);

    // Verifica se um hash em string (base64 ou hex) corresponde ao hash do conteúdo.
    public bool IsHashValid(string hash, HashEncode encode, byte[] content)
    {
        // Faz um switch para verificar o tipo de encode desejado (BASE64 ou HEX).
        return encode switch
        {
            // Converte o hash de Base64 para bytes e valida.
            HashEncode.BASE64 => IsHashValid(Convert.FromBase64String(hash), content),
            // Converte o hash de Hex para bytes e valida.
            HashEncode.HEX => IsHashValid(Convert.FromHexString(hash), content),
            // Lança exceção se o tipo de encode não for suportado.
            _ => throw new NotSupportedException()
        };
    }

    // Verifica se um hash em string (base64 ou hex) corresponde ao hash do stream.
    public bool IsHashValid(string hash, HashEncode encode, Stream stream)
    {
        // Faz um switch para verificar o tipo de encode desejado (BASE64 ou HEX).
        return encode switch
        {
            // Converte o hash de Base64 para bytes e valida.
            HashEncode.BASE64 => IsHashValid(Convert.FromBase64String(hash), stream),
            // Converte o hash de Hex para bytes e valida.
            HashEncode.HEX => IsHashValid(Convert.FromHexString(hash), stream),
            // Lança exceção se o tipo de encode não for suportado.
            _ => throw new NotSupportedException()
        };
    }

    // Verifica se dois hashes em string são iguais, dependendo do encode.
    public bool IsHashValid(string hash, HashEncode encode, string hashCompare)
    {
        // Faz um switch para verificar o tipo de encode desejado (BASE64 ou HEX).
        return encode switch
        {
            // Compara hashes Base64 de forma exata.
            HashEncode.BASE64 => hash.Equals(hashCompare, StringComparison.InvariantCulture),
            // Compara hashes Hex ignorando maiusculas/minusculas.
            HashEncode.HEX => hash.Equals(hashCompare, StringComparison.InvariantCultureIgnoreCase),
            // Lança exceção se o tipo de encode não for suportado.
            _ => throw new NotSupportedException()
        };
    }
}
