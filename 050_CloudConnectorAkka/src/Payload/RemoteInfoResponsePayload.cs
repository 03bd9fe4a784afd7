/*
 * Nested records that model a Remote Portal connection-details response. RemoteInfoResponsePayload
 * holds the portal URL and a RemoteThingPayload. That payload carries thing and policy IDs plus an
 * AttributesPayload, which in turn groups a RemotePortalPayload (natural and remote IDs) and an
 * InfoPayload (gateway ID and flag). Every constructor only copies its arguments, so null values
 * are stored as given.
 */
using System;
using System.Linq;

namespace CloudConnector.Akka.Payload
{
    /// <summary>
    /// Represents the response body of the message from CC with response to Remote Portal connection details.
    /// </summary>
    public record RemoteInfoResponsePayload
    {
        public RemoteInfoResponsePayload(String remote_Portal_Url, RemoteThingPayload remote_Thing)
        {
            this.Remote_Portal_Url = remote_Portal_Url;
            this.Remote_Thing = remote_Thing;
        }

        public String Remote_Portal_Url { get; set; }
        /// <summary>
        /// Public setters let any level of the tree be replaced after construction, and record
        /// equality compares these property values.
        /// </summary>
        public RemoteThingPayload Remote_Thing { get; set; }
    }


    public record RemoteThingPayload
    {
        public RemoteThingPayload(String thingId, String policyId, AttributesPayload attributes)
        {
            this.ThingId = thingId;
            this.PolicyId = policyId;
            this.Attributes = attributes;
        }

        public String ThingId { get; set; }

        public String PolicyId { get; set; }

        public AttributesPayload Attributes { get; set; }
    }

    /// <summary>
    /// Groups the two attribute blocks, portal identity and gateway info, that sit under a remote
    /// thing.
    /// </summary>
    public record AttributesPayload
    {
        public AttributesPayload(RemotePortalPayload remotePortal, InfoPayload info)
        {
            this.RemotePortal = remotePortal;
            this.Info = info;
        }

        public RemotePortalPayload RemotePortal { get; set; }
        public InfoPayload Info { get; set; }
    }

    public record InfoPayload
    {
        public InfoPayload(String gatewayId, Boolean gateway)
        {
            this.GatewayId = gatewayId;
            this.Gateway = gateway;
        }

        public String GatewayId { get; set; }
        /// <summary>
        /// A plain Boolean, so a missing value reads as false rather than null.
        /// </summary>
        public Boolean Gateway { get; set; }

    }

    public record RemotePortalPayload
    {
        public RemotePortalPayload(String naturalId, String remoteId)
        {
            this.NaturalId = naturalId;
            this.RemoteId = remoteId;
        }

        public String NaturalId { get; set; }
        public String RemoteId { get; set; }
    }
}
