using System;

using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.Register
{
    /// <summary>
    /// Defines different outcomes of a certificate processing activity.
    /// </summary>
    public class CertificateStatus : EnumerationWithDescription
    {
        /// <summary>
        /// Describes a successful provisioning of a new certificate.
        /// </summary>
        public static readonly CertificateStatus CREATED = new CertificateStatus(0, nameof(CREATED), true, "Device certificate created successfully.");
        /// <summary>
        /// Describes a successful response of existing device certificate.
        /// </summary>
        public static readonly CertificateStatus EXISTS = new CertificateStatus(1, nameof(EXISTS), true, "Device certificate already exists.");
        /// <summary>
        /// Describes a failed provisioning activity due to serial number already registered.
        /// </summary>
        public static readonly CertificateStatus DUPLICATE_SERIAL_NUMBER = new CertificateStatus(4, nameof(DUPLICATE_SERIAL_NUMBER), false, "Serial number already registered. This device can not be provisioned unless the existing one is unregistered first.");
        /// <summary>
        /// Upon failure a fallback for any "not found" errors.
        /// </summary>
        public static readonly CertificateStatus UNKNOWN = new CertificateStatus(2, nameof(UNKNOWN), false, "Current status of certificate action was not recognized.");

        /// <inheritdoc cref="CertificateStatus"/>
        public CertificateStatus() { }
        /// <summary>
        /// Only the static fields use this. Success is true for CREATED and EXISTS and false for
        /// DUPLICATE_SERIAL_NUMBER and UNKNOWN.
        /// </summary>
        private CertificateStatus(int value, String name, bool success, String description): base(value, name, description)
        {
            Success = success.ThrowIfNull(nameof(success));
        }

        /// <summary>
        /// Indicates a successful state of certificate processing.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Maps a provisioning status code to a <see cref="CertificateStatus"/>.
        /// </summary>
        public static CertificateStatus GetCertificateStatus(int code)
        {
            // Only 403 is recognised. Any other code, for example 200 or 404, returns UNKNOWN,
            // whose Success is false, so CREATED and EXISTS are never produced here.
            if (code == 403)
                return DUPLICATE_SERIAL_NUMBER;

            return UNKNOWN;
        }
    }
}
