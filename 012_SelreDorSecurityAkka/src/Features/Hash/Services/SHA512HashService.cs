using System.Security.Cryptography;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;

namespace SelreDor.Security.Akka.Features.Hash.Services;
// Classe responsável por gerar e validar hashes SHA512.
internal class SHA512HashService
    // Herda da classe base HashServiceBase, que provê toda a estrutura comum para serviços de hash.
    : HashServiceBase,
      IHashServiceSHA512
{
    // Define qual algoritmo de hash será usado (SHA512).
    protected override HashAlgorithmName GetAlgorithmName() => HashAlgorithmName.SHA512;

    // Cria uma instância concreta do algoritmo SHA512 para ser usada nos cálculos.
    protected override HashAlgorithm CreateHashAlgorithm() => SHA512.Create();
}
