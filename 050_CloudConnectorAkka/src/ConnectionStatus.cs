/*
 * Defines the fixed set of connection states of the Cloud Connector as static instances. Each
 * instance pairs an integer value and name, passed to EnumerationWithDescription, with a
 * description and a Success flag. Of the four, only ONLINE reports Success as true.
 */
using System;
using Ixdalin.Foundation;

namespace CloudConnector.Akka
{
    public class ConnectionStatus : EnumerationWithDescription
    {
        public static readonly ConnectionStatus UNKNOWN = new ConnectionStatus(0, nameof(UNKNOWN), false, "Current status of Cloud Connector was not recognized.");
        public static readonly ConnectionStatus CLOUD_CONNECTOR_DOWN = new ConnectionStatus(1, nameof(CLOUD_CONNECTOR_DOWN), false, "Cloud Connector is not available");
        public static readonly ConnectionStatus OFFLINE = new ConnectionStatus(2, nameof(OFFLINE), false, "Cloud Connector is not connected with Remote Portal.");
        public static readonly ConnectionStatus ONLINE = new ConnectionStatus(3, nameof(ONLINE), true, "Cloud Connector is connected with Remote Portal.");

        /// <summary>
        /// Success is get-only and is set only by the private constructor, so an instance built
        /// here keeps Success false.
        /// </summary>
        public ConnectionStatus()
        {
        }

        private ConnectionStatus(Int32 value, String name, Boolean success, String description) : base(value, name, description)
        {
            this.Success = success.ThrowIfNull(nameof(success));
        }

        public Boolean Success { get; }
    }
}
