using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Actors;
using Ixdalin.M2Mqtt.Akka.Configurations;
using Ixdalin.M2Mqtt.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.M2Mqtt.Akka.Services;

/// <summary>
/// A factory that utilizes the services it depends on to create actors.<br/>
/// it implements the <see cref="IActorFactory"/> interface that has actor creator methods.
/// </summary>
public class ActorFactory : IActorFactory
{
    /// <summary>
    /// A reference to be used to pass the <see cref="IMqttClientService"/> to the <see cref="MqttClientManager"/> when it is created.
    /// </summary>
    private readonly Contract.IMqttClientService _mqttClientService;

    /// <summary>
    /// Options of the MQTT client.
    /// </summary>
    private readonly MqttClientOptions _mqttClientOptions;
    
    /// <summary>
    /// Both dependencies are checked here, so a missing registration fails when the factory is
    /// built rather than when an actor is created.
    /// </summary>
    public ActorFactory(IOptions<MqttClientOptions> options, Contract.IMqttClientService mqttClientService)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(mqttClientService);
    
        // The options are read once, and every manager this factory creates gets the same options
        // object and the same client service instance.
        _mqttClientOptions = options.Value;
        _mqttClientService = mqttClientService;
    }

    /// <summary>
    /// Creates an actor of the given name for the given context.
    /// </summary>
    /// <param name="actorName">The name of the requested actor.</param>
    /// <param name="context">Actor context in which the creation should take place.</param>
    /// <returns>Actor reference of the created actor.</returns>
    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
        // Matching is exact and case-sensitive. Any other name, including null, yields
        // Nobody.Instance rather than throwing, so callers must check the returned reference.
        IActorRef actorRef = actorName switch
        {
            "MqttClientManager" => context.ActorOf(MqttClientManager.CreateProps(_mqttClientOptions, _mqttClientService)),
            _ => Nobody.Instance
        };

        return actorRef;
    }
}
