namespace DMS.Akka.Messages.Queries
{
    /// <summary>
    /// Data Structure to store Certificate Info
    /// </summary>
    /// <param name="Certificate">Current certificate used to encrypt/decrypt sensitive data</param>
    /// <param name="Modes">List of available modes</param>
    public sealed record CertificateData(string Certificate, IReadOnlyCollection<string>? Modes);
}
