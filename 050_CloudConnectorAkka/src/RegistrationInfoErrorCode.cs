/*
 * Defines three error codes for a failed registration-info request as static instances. Their
 * values 0 to 2 and their names are passed to the Enumeration base, and no instance carries a
 * description.
 */
using Ixdalin.Foundation;
using System;

namespace CloudConnector.Akka
{
    public class RegistrationInfoErrorCode : Enumeration
    {
        public static readonly RegistrationInfoErrorCode DATA_UNAVAILABLE = new RegistrationInfoErrorCode(0, nameof(DATA_UNAVAILABLE));
        public static readonly RegistrationInfoErrorCode CLOUD_CONNECTOR_DOWN = new RegistrationInfoErrorCode(1, nameof(CLOUD_CONNECTOR_DOWN));
        public static readonly RegistrationInfoErrorCode UNKNOWN = new RegistrationInfoErrorCode(2, nameof(UNKNOWN));
        /// <summary>
        /// A public parameterless instance has no value or name set here beyond what the base
        /// constructor sets.
        /// </summary>
        public RegistrationInfoErrorCode()
        {
        }

        private RegistrationInfoErrorCode(Int32 value, String name) : base(value, name)
        {
        }
    }
}
