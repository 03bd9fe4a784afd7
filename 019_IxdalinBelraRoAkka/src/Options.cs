/*
 * Option classes for the provisioning and event aggregator features, each naming its section
 * through a constant key.
 */
using System.Collections.Generic;
using Ixdalin.BelraRo.Akka.Features.EventAggregator;
using Ixdalin.BelraRo.Akka.Features.Provisioning;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Exceptions;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Model.Enums;

namespace Ixdalin.BelraRo.Akka;

public class ProvisioningOptions
{
    public const string PROVISIONING_OPTIONS = "Provisioning";
    /// <summary>
    /// Connection, Owner and SecuritySuite start as null despite their non-nullable types, so each
    /// must be assigned before use.
    /// </summary>
    public Connection Connection { get; set; } = null!;
    public ProvisioningOwner Owner { get; set; } = null!;
    public SecuritySuite SecuritySuite { get; set; } = null!;
}

public class EventAggregatorOptions
{
    public const string EVENT_AGGREGATOR_OPTIONS = "EventAggregator";
    /// <summary>
    /// Both dictionaries start empty and are keyed by string, one holding receive logic and one
    /// subscribe logic.
    /// </summary>
    public Dictionary<string, OnReceiveLogic<string>> OnReceiveLogics { get; set; } = [];
    public Dictionary<string, OnSubscribeLogic> OnSubscriptionLogics { get; set; } = [];
}
