namespace DMS.Akka.Messages.Queries
{
    /// <summary>
    /// Query to fetch certificate info from DMSService
    /// </summary>
    /// <param name="RequestorId">Id of the requestor, same id will be used in result</param>
    public sealed record FetchCertificateInfo(Guid RequestorId);
}
