using Ixdalin.Foundation;

namespace DMS.Akka.Messages.Queries
{
    /// <summary>
    /// Result for FetchCertificateInfo Query
    /// </summary>
    /// <param name="RequesterId">Requester Id of the fetch info (this property should be the same as the FetchCertificateInfo)</param>
    /// <param name="Info">Contains Certificate Info when Fetch was successful or error in case fetch failed</param>
    public sealed record CertificateInfoResult(Guid RequesterId, Result<CertificateData, Exception> Info)
    {
        /// <summary>
        /// Shorthands that wrap the certificate data as a successful result, or the exception as a
        /// failed one, under the same requester id.
        /// </summary>
        public CertificateInfoResult(Guid requesterId, CertificateData result)
            : this(requesterId, Result.Ok<CertificateData, Exception>(result))
        {
        }

        public CertificateInfoResult(Guid requesterId, Exception error)
               : this(requesterId, Result.Error<CertificateData, Exception>(error))
        {
        }
    }
}
