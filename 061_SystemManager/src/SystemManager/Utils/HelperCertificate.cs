/*
 * Removes the first certificate whose subject name matches from the chosen store and location, and
 * logs the outcome to the installer session.
 */
using Microsoft.Deployment.WindowsInstaller;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SystemManager.Utils
{
    public static class HelperCertificate
    {
        public static void RemoveCertificate(Session session, StoreName storeName, StoreLocation storeLocation, string certificateName)
        {
            var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);

            // FindBySubjectName matches substrings of the subject, and validOnly false includes
            // expired or untrusted certificates; only the first match is removed.
            var foundCertificate = store.Certificates.Find(X509FindType.FindBySubjectName, certificateName, false)
            .OfType<X509Certificate2>()
            .FirstOrDefault();

            if (foundCertificate == null)
            {
                session.Log("No certificate found!");
                return;
            }

            store.Remove(foundCertificate);

            session.Log("Certificate removed!");
        }
    }
}
