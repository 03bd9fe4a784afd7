/*
 * Contract for finding an X.509 certificate. CertConfig names the store, its location and the
 * subject name to search for.
 */
using Ixdalin.Foundation;
using System;
using System.Security.Cryptography.X509Certificates;

namespace GARTEVO.Akka.Services.Interfaces;

public interface ICertificateService
{
    public record CertConfig(
        StoreName StoreName, 
        StoreLocation StoreLocation, 
        string SubjectName);

    /// <summary>
    /// Get Certificate based on configuration
    /// </summary>
    public Result<X509Certificate2, Exception> GetCertificate(CertConfig CertConfig);
}
