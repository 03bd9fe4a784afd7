/*
 * Defines the possible registration states of the Cloud Connector as static instances with value,
 * name, description and a Success flag. Only REGISTERED has Success true, so callers can test the
 * flag instead of comparing against each state.
 */
using System;
using Ixdalin.Foundation;

namespace CloudConnector.Akka
{
    public class RegistrationStatus : EnumerationWithDescription
    {
        public static readonly RegistrationStatus UNKNOWN = new RegistrationStatus(0, nameof(UNKNOWN), false, "Current registration status of Cloud Connector was not recognized.");
        public static readonly RegistrationStatus CLOUD_CONNECTOR_DOWN = new RegistrationStatus(1, nameof(CLOUD_CONNECTOR_DOWN), false, "Cloud Connector is not available");
        public static readonly RegistrationStatus NOT_REGISTERED = new RegistrationStatus(2, nameof(NOT_REGISTERED), false, "Cloud Connector is not registered to any Remote Portal.");
        public static readonly RegistrationStatus REGISTERED = new RegistrationStatus(3, nameof(REGISTERED), true, "Cloud Connector is registered on a Remote Portal instance.");

        /// <summary>
        /// Success is get-only and is assigned only by the private constructor, so an instance
        /// created through this constructor keeps Success false.
        /// </summary>
        public RegistrationStatus()
        {
        }

        private RegistrationStatus(Int32 value, String name, Boolean success, String description) : base(value, name, description)
        {
            this.Success = success.ThrowIfNull(nameof(success));
        }

        public Boolean Success { get; }
    }
}
