/*
 * Routes every request to a newly created child actor chosen by message type. MapData queries are
 * mapped to one of three mapper names. ProcessCommand messages are mapped to a processor name, and
 * their retry limit is also handed to the factory. Messages are forwarded, so the child's reply
 * goes to the original requester, not to this actor.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class Platform : ReceiveActor
{
    /// <summary>
    /// Evaluates to "PlatformInfo", which ActorRegistry uses as the top-level actor's name.
    /// </summary>
    public const string Name = $"{nameof(Platform)}Info";
    private readonly ILoggingAdapter _log;
    private readonly IActorFactory _actorFactory;

    public Platform(IActorFactory actorFactory)
    {
        ArgumentNullException.ThrowIfNull(actorFactory);

        _actorFactory = actorFactory;
        _log = Logging.GetLogger(Context);
        Receive<MapData>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var actorType = GetMapper(msg);
            // Forward keeps the original Sender, which is why a mapper's Sender.Tell reaches the
            // requester directly.
            _actorFactory.CreateActor(actorType, Context).Forward(msg);
        });
        Receive<ProcessCommand>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var actorType = GetProcessor(msg);
            _actorFactory.CreateActor(actorType, Context, msg.MaxNumberOfRetries).Forward(msg);
        });
    }

    public static Props CreateProps(IActorFactory actorFactory) => 
        Props.Create<Platform>(actorFactory);

    /// <summary>
    /// Three hardware and network queries go to HardwareMapper, two to SoftwareMapper and three to
    /// SystemMapper. Any other MapData subtype yields an empty name, which is passed on to the
    /// factory.
    /// </summary>
    private static string GetMapper(MapData msg) =>
        msg switch
        {
            MapHardwareInfo => nameof(HardwareMapper),
            MapHardwareDrivesInfo => nameof(HardwareMapper),
            MapNetworkInterfacesInfo => nameof(HardwareMapper),
            MapOperationSystemInfo => nameof(SoftwareMapper),
            MapSoftwareInfo => nameof(SoftwareMapper),
            MapUpTimeInfo => nameof(SystemMapper),
            MapServicesInfo => nameof(SystemMapper),
            MapServiceInfo => nameof(SystemMapper),
            _ => string.Empty
        };

    /// <summary>
    /// Only two command types have a processor name. Any other ProcessCommand subtype yields an
    /// empty name.
    /// </summary>
    private static string GetProcessor(ProcessCommand msg) =>
        msg switch
        {
            ProcessSystemCall => nameof(SystemCallsProcessor),
            ProcessServiceAction => nameof(SystemProcessor),
            _ => string.Empty
        };
}
