/*
 * Builds child actors by name inside a given actor context. The name "MqttClientActor" yields a
 * new MqttClientActor child, made with the options and client service given to the constructor.
 * Any other name yields ActorRefs.Nobody.
 */
using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Actors;
using Ixdalin.M2Mqtt.Akka.Services;
using Microsoft.Extensions.Options;
namespace Ixdalin.M2Mqtt.Akka
{
  public class M2MqttActorFactory : IM2MqttActorFactory
  {
    private readonly IMqttClientService _mqttClientService;

    private readonly MqttClientOptions _mqttClientOptions;

    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
    {
      return ActorName switch
      {
        "MqttClientActor" => CreateMqttClientActor(Context),
        _ => ActorRefs.Nobody,
      };
    }

    public M2MqttActorFactory(IOptionsMonitor<MqttClientOptions> options, IMqttClientService mqttClientService)
    {
      // CurrentValue is read once here, so every actor this factory creates gets the same options
      // object.
      _mqttClientOptions = options.CurrentValue;
      _mqttClientService = mqttClientService;
    }

    private IActorRef CreateMqttClientActor(IUntypedActorContext context)
    {
      return context.ActorOf(MqttClientActor.CreateProps(_mqttClientOptions, _mqttClientService));
    }
  }
}
