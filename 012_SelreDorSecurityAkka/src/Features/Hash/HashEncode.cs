namespace SelreDor.Security.Akka.Features.Hash;
/// <summary>
/// Enumeração que representa os tipos de codificação suportados para o hash.
/// </summary>
public class Enums
{
    /// <summary>
    /// Tipos de codificação possíveis para o hash.
    /// </summary>
    public enum HashEncode
    {
        /// <summary>
        /// Codificação em Base64.
        /// </summary>
        BASE64,

        /// <summary>
        /// Codificação em Hexadecimal.
        /// </summary>
        HEX
    }
}
