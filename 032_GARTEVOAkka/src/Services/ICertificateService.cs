using System;
using System.Security.Cryptography.X509Certificates;

namespace GARTEVO.Akka.Services;

using Ixdalin.Foundation;

/// <summary>
/// Defines methods for working with X509 certificates in a service.
/// </summary>
public interface ICertificateService
{
    /// <summary>
    /// Gets a X509 certificate with the specified subject name.
    /// </summary>
    /// <param name="subjectName">
    /// The subject name of the certificate to get.
    /// </param>
    /// <returns>
    /// A result object containing the X509 certificate with the specified subject name,
    /// or an exception if the certificate cannot be found.
    /// </returns>
    public Result<X509Certificate2, Exception> GetCertificate(string subjectName);
}
