/*
 * Looks up a certificate by the store, location and subject name given in a CertConfig. A missing
 * match comes back as an error result instead of an exception.
 */
using Ixdalin.Foundation;
using GARTEVO.Akka.Services.Interfaces;
using System;
using System.Security.Cryptography.X509Certificates;

namespace GARTEVO.Akka.Services;

/// <summary>
/// Service with all available actions for any certificate
/// </summary>
public sealed class CertificateService : ICertificateService
{
    /// <summary>
    /// Get Certificate based on configuration
    /// </summary>
    public Result<X509Certificate2, Exception> GetCertificate(ICertificateService.CertConfig CertConfig)
    {
       
        X509Store store = new X509Store(CertConfig.StoreName, CertConfig.StoreLocation);
        store.Open(OpenFlags.ReadOnly);
        // Subject names match by substring, and validOnly false keeps expired or untrusted
        // certificates. When several certificates match, the first is returned.
        var certificatesFound = store.Certificates.Find(X509FindType.FindBySubjectName, CertConfig.SubjectName, false);
        if (certificatesFound.Count == 0)
        {
            return Result.Error<X509Certificate2, Exception>(new Exception($"Certificate from {CertConfig.SubjectName} was not found."));
        }

        return Result.Ok<X509Certificate2, Exception>(certificatesFound[0]);
    }

}
