/*
 * Lists the outcomes of an unregister request as static instances and maps an HTTP-style code plus
 * response text to one of them. Only SUCCESS has Success true. The two error entries use their
 * values, 30009 and 30018, as the text searched for in a response body.
 */
using Ixdalin.Foundation;
using System;
using System.Linq;

namespace CloudConnector.Akka
{
    public class UnregisterStatus : EnumerationWithDescription
    {
        public static readonly UnregisterStatus UNKNOWN = new UnregisterStatus(0, nameof(UNKNOWN), false, "Unregister process return a not recognized status");
        public static readonly UnregisterStatus CLOUD_CONNECTOR_DOWN = new UnregisterStatus(1, nameof(CLOUD_CONNECTOR_DOWN), false, "Cloud Connector is not available");
        public static readonly UnregisterStatus SUCCESS = new UnregisterStatus(2, nameof(SUCCESS), true, "Device unregistered successfully");
        public static readonly UnregisterStatus ERROR_DELETING_PROVISIONING_CONFIGURATION = new UnregisterStatus(30009, nameof(ERROR_DELETING_PROVISIONING_CONFIGURATION),false, "Error deleting provisioning configuration");
        public static readonly UnregisterStatus ERROR_DELETING_DEVICE_CERTIFICATE = new UnregisterStatus(30018, nameof(ERROR_DELETING_DEVICE_CERTIFICATE), false, "Error deleting device certificate");

        public UnregisterStatus()
        {
        }

        private UnregisterStatus(Int32 value, String name, Boolean success, String description) : base(value, name, description)
        {
            this.Success = success.ThrowIfNull(nameof(success));
        }

        public Boolean Success { get; }

        /// <summary>
        /// Only code 500 is examined; any other code, 200 included, yields UNKNOWN, so this method
        /// never returns SUCCESS or CLOUD_CONNECTOR_DOWN. With 500, a null content throws.
        /// </summary>
        public static UnregisterStatus GetUnregisterStatus(Int32 code, String content)
        {
            switch (code)
            {
                case 500:
                    // The value is matched as a substring of its decimal text, for example
                    // "30009", so a body containing both codes maps to the provisioning error
                    // because it is tested first.
                    if (content.Contains(UnregisterStatus.ERROR_DELETING_PROVISIONING_CONFIGURATION.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return UnregisterStatus.ERROR_DELETING_PROVISIONING_CONFIGURATION;
                    }
                    else if (content.Contains(UnregisterStatus.ERROR_DELETING_DEVICE_CERTIFICATE.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return UnregisterStatus.ERROR_DELETING_DEVICE_CERTIFICATE;
                    }
                    else
                    {
                        return UnregisterStatus.UNKNOWN;
                    }

                default:
                    return UnregisterStatus.UNKNOWN;
            }
        }
    }
}
