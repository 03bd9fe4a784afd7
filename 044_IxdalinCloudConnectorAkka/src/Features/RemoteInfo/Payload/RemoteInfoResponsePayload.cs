/*
 * Records that model a nested remote-information response as a tree: RemoteInfoResponsePayload
 * holds a portal URL and a RemoteThingPayload, which holds thing and policy identifiers plus an
 * AttributesPayload, which in turn holds a RemotePortalPayload and an InfoPayload. Each record
 * keeps its values in private fields behind public get/set properties, and its constructor assigns
 * those fields through the properties.
 */
using System;

namespace Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Payload;
/// <summary>
/// Record equality compares fields by value, and the nested payloads are records too, so two
/// responses with equal strings at every level are equal.
/// </summary>
public record RemoteInfoResponsePayload
{
    private String remote_Portal_Url;
    private RemoteThingPayload remote_Thing;

    public String Remote_Portal_Url { get => remote_Portal_Url; set => remote_Portal_Url = value; }
    public RemoteThingPayload Remote_Thing { get => remote_Thing; set => remote_Thing = value; }

    /// <summary>
    /// Arguments are stored as given, with no null checks.
    /// </summary>
    public RemoteInfoResponsePayload(string remote_Portal_Url, RemoteThingPayload remote_Thing)
    {
        this.Remote_Portal_Url = remote_Portal_Url;
        this.Remote_Thing = remote_Thing;
    }
}


/// <summary>
/// The public setters make these records mutable, so changing a field after an instance is used as
/// a dictionary key or set member changes its hash code.
/// </summary>
public record RemoteThingPayload
{
    private string thingId;
    private string policyId;
    private AttributesPayload attributes;

    public string ThingId { get => thingId; set => thingId = value; }
    public string PolicyId { get => policyId; set => policyId = value; }
    public AttributesPayload Attributes { get => attributes; set => attributes = value; }

    public RemoteThingPayload(string thingId, string policyId, AttributesPayload attributes)
    {
        this.ThingId = thingId;
        this.PolicyId = policyId;
        this.Attributes = attributes;
    }
}
public record AttributesPayload
{

    private RemotePortalPayload remotePortal;
    private InfoPayload info;

    public RemotePortalPayload RemotePortal { get => remotePortal; set => remotePortal = value; }
    public InfoPayload Info { get => info; set => info = value; }

    public AttributesPayload(RemotePortalPayload remotePortal, InfoPayload info)
    {
        this.RemotePortal = remotePortal;
        this.Info = info;
    }
}

public record InfoPayload
{

    private String gatewayId;
    private bool gateway;

    public String GatewayId { get => gatewayId; set => gatewayId = value; }
    public bool Gateway { get => gateway; set => gateway = value; }

    public InfoPayload(string gatewayId, bool gateway)
    {
        this.GatewayId = gatewayId;
        this.Gateway = gateway;
    }
}

public record RemotePortalPayload
{
    private String naturalId;
    private String remoteId;

    public String NaturalId { get => naturalId; set => naturalId = value; }
    public String RemoteId { get => remoteId; set => remoteId = value; }

    public RemotePortalPayload(string naturalId, string remoteId)
    {
        this.NaturalId = naturalId;
        this.RemoteId = remoteId;
    }
}
