/*
 * Body of the certificate create POST. CertificateMapper serializes it with Newtonsoft.Json, which
 * writes the keys as "callback" and "companyId" per the JsonProperty attributes.
 */
using Newtonsoft.Json;

namespace Ixdalin.CloudConnector.Akka.Http.ValueObject
{
    public record CreateCertificatePayload
    {
        public CreateCertificatePayload(string callback, string companyId)
        {
            Callback = callback;
            CompanyId = companyId;
        }

        /// <summary>
        /// The callback url
        /// </summary>
        [JsonProperty("callback")]
        public string Callback { get; set; }

        /// <summary>
        /// The company id
        /// </summary>
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
    }
}
