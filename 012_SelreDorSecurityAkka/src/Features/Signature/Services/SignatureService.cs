using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SelreDor.Security.Akka.Features.Signature.Services.Contracts;
using System.Security;
using System.Text;
using System;
using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;

namespace SelreDor.Security.Akka.Features.Signature.Services;
// Implementação concreta do serviço de assinaturas RSA.
// Implementa as interfaces que definem os contratos para assinatura e validação.
internal class SignatureService
 : ISignatureService, ISignatureCreator, ISignatureValidator
{
    // Construtor que recebe o provedor de serviços do contêiner de injeção de dependência.
    public SignatureService(IServiceProvider serviceProvider)
    {
        // The provider must resolve IHashServiceSHA256 and IHashServiceSHA512. The lookup result
        // is used without a null check, so an unregistered type fails at the first hash
        // computation instead of returning false.
        _serviceProvider = serviceProvider; // Atribuição do provedor de serviços para uso posterior.
        // PKCS#1 v1.5 padding is used for both signing and verifying, so a signature made with PSS
        // padding does not verify here. Changing this value makes every previously issued
        // signature fail.
        _rsaSignaturePadding = RSASignaturePadding.Pkcs1; // Define o padding padrão para assinatura RSA.
    }

    // Gera a assinatura de um conteúdo RSA e retorna como string, com opção de codificação.
    // Parâmetros:
    //   - contentToSign: conteúdo a ser assinado.
    //   - signatureEncode: tipo de codificação do resultado (BASE64 ou HEX).
    //   - certificate: certificado X509 contendo a chave privada RSA.
    //   - algorithmName: algoritmo de hash a ser usado.
    public string GetRSASignatureAsString(string contentToSign, HashEncode signatureEncode, X509Certificate2 certificate, HashAlgorithmName algorithmName)
    {
        // Verifica se o conteúdo a ser assinado não é nulo ou composto apenas por espaços.
        if (string.IsNullOrWhiteSpace(contentToSign))
            throw new ArgumentException($"An empty string cannot be used to compute an {nameof(signatureEncode)}!", nameof(contentToSign));
        // Verifica se o certificado não é nulo.
        ArgumentNullException.ThrowIfNull(certificate, nameof(certificate));

        // Calcula a assinatura e converte para o formato desejado.
        return ConvertToString(GetSignature(contentToSign, certificate, algorithmName), signatureEncode);
    }

    // Gera a assinatura de um conteúdo RSA e retorna como string, com opção de codificação.
    public string GetSignatureAsString(string contentToSign, HashEncode signatureEncode, RSA algorithm, HashAlgorithmName algorithmName)
    {
        // Verifica se o conteúdo não é nulo ou vazio.
        if (string.IsNullOrWhiteSpace(contentToSign))
            throw new ArgumentException($"An empty string cannot be used to compute an {nameof(signatureEncode)}!", nameof(contentToSign));
        // Verifica se o algoritmo RSA não é nulo.
        ArgumentNullException.ThrowIfNull(algorithm, nameof(algorithm));

        // Calcula a assinatura e converte para o formato desejado.
        return ConvertToString(GetSignature(contentToSign, algorithm, algorithmName), signatureEncode);
    }

    // Valida uma assinatura RSA. Retorna true se for válida, false caso contrário.
    // Parâmetros:
    //   - contentToValidate: conteúdo original.
    //   - signature: assinatura recebida.
    //   - signatureEncode: codificação da assinatura recebida.
    //   - certificate: certificado X509 com a chave pública.
    //   - algorithmName: algoritmo de hash a ser usado.
    public bool IsValidRSAStringSignature(string contentToValidate, string signature, HashEncode signatureEncode, X509Certificate2 certificate, HashAlgorithmName algorithmName)
    {
        // Verifica se o conteúdo a ser validado não é nulo ou vazio.
        if (string.IsNullOrWhiteSpace(contentToValidate))
            throw new ArgumentException($"An empty string cannot be used to verify an {nameof(signatureEncode)}!", nameof(contentToValidate));
        // Verifica se a assinatura não é nula ou vazia.
        if (string.IsNullOrWhiteSpace(signature))
            throw new ArgumentException($"An empty string cannot be used to compare with the {nameof(signatureEncode)}!", nameof(signature));
        // Verifica se o certificado não é nulo.
        ArgumentNullException.ThrowIfNull(certificate, nameof(certificate));

        // Converte a assinatura para bytes.
        byte[] signatureByte = ConvertToBytes(signature, signatureEncode);

        // Valida a assinatura usando a chave pública do certificado.
        return TryValidate(contentToValidate, signatureByte, certificate, algorithmName);
    }

    // Valida uma assinatura RSA. Retorna true se for válida, false caso contrário.
    public bool IsValidStringSignature(string contentToValidate, string signature, HashEncode signatureEncode, RSA algorithm, HashAlgorithmName algorithmName)
    {
        // Verifica se o conteúdo a ser validado não é nulo ou vazio.
        if (string.IsNullOrWhiteSpace(contentToValidate))
            throw new ArgumentException($"An empty string cannot be used to verify an {nameof(signatureEncode)}!", nameof(contentToValidate));
        // Verifica se a assinatura não é nula ou vazia.
        if (string.IsNullOrWhiteSpace(signature))
            throw new ArgumentException($"An empty string cannot be used to compare with the {nameof(signatureEncode)}!", nameof(signature));
        // Verifica se o algoritmo RSA não é nulo.
        ArgumentNullException.ThrowIfNull(algorithm, nameof(algorithm));

        // Converte a assinatura para bytes.
        byte[] signatureByte = ConvertToBytes(signature, signatureEncode);

        // Valida a assinatura.
        return TryValidate(contentToValidate, signatureByte, algorithm, algorithmName);
    }

    // Calcula a assinatura de um conteúdo usando um certificado X509.
    // Lança exceção se o certificado não contiver chave privada.
    private byte[] GetSignature(string content, X509Certificate2 certificate, HashAlgorithmName algorithmName)
    {
        // Obtém a chave privada RSA do certificado.
        var privateKey = certificate.GetRSAPrivateKey();
        // Se existir chave privada, realiza a assinatura.
        if (privateKey is not null)
            return GetSignature(content, privateKey, algorithmName);

        // Se não existir chave privada, lança exceção.
        throw new InvalidOperationException("The provided certificate doesn't contain a private key.");
    }

    // Calcula a assinatura de um conteúdo usando um algoritmo RSA.
    private byte[] GetSignature(string content, RSA algorithm, HashAlgorithmName algorithmName)
    {
        // Verifica se o tamanho da chave RSA é suficiente para segurança.
        if (algorithm.KeySize < MinimumKeyLength)
            throw new SecurityException("A weak algorithm is used (insufficient key length or weak hash algorithm)");
        // Obtém instância do serviço de hash para o algoritmo informado.
        IHashService hashService = (IHashService)_serviceProvider.GetService(IHashService.RetrieveHashService(algorithmName))!;

        // Calcula o hash do conteúdo.
        byte[] hash = hashService.ComputeHash(Encoding.Default.GetBytes(content));

        // Assina o hash com a chave privada RSA.
        return algorithm.SignHash(hash, hashService.AlgorithmName, _rsaSignaturePadding);
    }

    // Valida uma assinatura RSA usando um certificado X509.
    private bool TryValidate(string content, byte[] signatureString, X509Certificate2 certificate, HashAlgorithmName algorithmName)
    {
        var rsa = RSA.Create();
        // The certificate must carry an RSA public key, because the result is used without a null
        // check.
        var rsaPublicKey = certificate.GetRSAPublicKey()!;

        // A certificate key whose KeyExchangeAlgorithm differs from that of the platform's default
        // RSA implementation raises NotSupportedException rather than returning false.
        if (rsa.KeyExchangeAlgorithm != rsaPublicKey.KeyExchangeAlgorithm) // Verifica compatibilidade entre algoritmos.
            throw new NotSupportedException($"The algorithm of type {rsaPublicKey.GetType().Name} used in the certificate is not supported."); // Exceção se não suportado.

        // This is the key the signature is verified against. Its KeySize is checked in the
        // overload below, so a certificate key under 2048 bits throws SecurityException.
        var algorithm = certificate.GetRSAPublicKey()!; // Obtém a chave pública RSA.
        // Valida a assinatura usando a chave pública.
        return TryValidate(content, signatureString, algorithm, algorithmName);
    }

    // Valida uma assinatura RSA usando um algoritmo RSA.
    // Retorna true se a assinatura for válida, false caso contrário.
    private bool TryValidate(string content, byte[] signatureString, RSA algorithm, HashAlgorithmName algorithmName)
    {
        // Verifica se o tamanho da chave RSA é suficiente para segurança.
        if (algorithm.KeySize < MinimumKeyLength)
            throw new SecurityException("A weak algorithm is used (insufficient key length or weak hash algorithm)");
        // Obtém instância do serviço de hash para o algoritmo informado.
        IHashService hashService = (IHashService)_serviceProvider.GetService(IHashService.RetrieveHashService(algorithmName))!;

        // Calcula o hash do conteúdo.
        byte[] hash = hashService.ComputeHash(Encoding.Default.GetBytes(content));

        // Valida a assinatura usando a chave pública.
        return algorithm.VerifyHash(hash, signatureString, hashService.AlgorithmName, _rsaSignaturePadding);
    }

    // Converte uma string codificada em bytes, baseado no tipo de codificação informado.
    private static byte[] ConvertToBytes(string content, HashEncode encode)
    {
        // Seleciona a conversão de acordo com o encode.
        return encode switch
        {
            HashEncode.BASE64 => Convert.FromBase64String(content), // Converte Base64 para bytes.
            HashEncode.HEX => Convert.FromHexString(content), // Converte hexadecimal para bytes.
            _ => throw new NotSupportedException(), // Exceção se encode não suportado.
        };
    }

    // Converte bytes em string codificada, baseado no tipo de codificação informado.
    private static string ConvertToString(byte[] content, HashEncode encode)
    {
        // Seleciona a conversão de acordo com o encode.
        return encode switch
        {
            HashEncode.BASE64 => Convert.ToBase64String(content), // Converte bytes para Base64.
            HashEncode.HEX => Convert.ToHexString(content), // Converte bytes para hexadecimal.
            _ => throw new NotSupportedException(), // Exceção se encode não suportado.
        };
    }

    /// <summary>
    /// Signing and verifying share this padding. Both also hash the Encoding.Default bytes of the
    /// text, which on .NET 8 is UTF-8. Signer and verifier must therefore agree on padding, hash
    /// algorithm and text encoding.
    /// </summary>
    private readonly RSASignaturePadding _rsaSignaturePadding; // Padding usado na assinatura RSA.
    /// <summary>
    /// This limit applies to signing and verifying alike, so a 1024-bit key throws
    /// SecurityException instead of producing or rejecting a signature. A 2048-bit key yields a
    /// 256-byte signature, which is 344 characters in Base64 or 512 in hex.
    /// </summary>
    private const int MinimumKeyLength = 2048; // Tamanho mínimo da chave RSA para segurança.

    /// <summary>
    /// Hash services are resolved on each call by the interface type from
    /// IHashService.RetrieveHashService, so only SHA256 and SHA512 are accepted.
    /// </summary>
    private IServiceProvider _serviceProvider; // Provedor de serviços para resolver dependências (como serviços de hash).
}
