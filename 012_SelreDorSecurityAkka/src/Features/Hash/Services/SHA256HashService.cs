using System.Security.Cryptography;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;

namespace SelreDor.Security.Akka.Features.Hash.Services;
// Classe responsável por gerar e validar hashes SHA256.
internal class SHA256HashService
    // Herda da classe base HashServiceBase, que provê toda a estrutura comum para serviços de hash.
    : HashServiceBase,
      IHashServiceSHA256
{
    // Define qual algoritmo de hash será usado (SHA256).
    protected override HashAlgorithmName GetAlgorithmName() => HashAlgorithmName.SHA256;

    // Cria uma instância concreta do algoritmo SHA256 para ser usada nos cálculos.
    protected override HashAlgorithm CreateHashAlgorithm() => SHA256.Create();
}
