/*
 * Maps a deserialized certificate payload onto CertificateData, passing the certificate and modes
 * through unchanged.
 */
using DMS.Akka.Messages.Queries;

namespace DMS.Akka;

internal static class CertificatePayloadConverter
{
    public static CertificateData ConvertTo(this CertificatePayload certificatePayload)
    {
        return new CertificateData(certificatePayload.Certifcate, certificatePayload.Modes);
    }
}
