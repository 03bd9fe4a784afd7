/*
 * Builds the program's child actors by name: each supported name creates its actor under the given
 * context and hands it the options read at construction and the shared log file service.
 */
using Akka.Actor;
using Microsoft.Extensions.Options;
using SuperDoctor.Akka.Actors;
using SuperDoctor.Akka.Configurations;
using SuperDoctor.Akka.Services.Contract;
using Ixdalin.Foundation;

namespace SuperDoctor.Akka.Services;

public class SuperDoctorActorFactory : ISuperDoctorActorFactory
{
    private readonly ILogFileService _logFileService;
    private readonly SuperDoctorOptions _superDoctorOptions;

    public SuperDoctorActorFactory(IOptionsMonitor<SuperDoctorOptions> options, ILogFileService logFileService)
    {
        // CurrentValue is read once here, so every actor this factory creates gets that same
        // options instance.
        _superDoctorOptions = options.CurrentValue;
        _logFileService = logFileService.ThrowIfNull(nameof(logFileService));
    }

    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
    {
        IActorRef actor;
        // Names are matched against the actor class names via nameof; any other name returns
        // Nobody.Instance instead of throwing.
        switch (ActorName)
        {
            case nameof(SuperDoctorMapActor):
                actor = CreateSuperDoctorMapActor(Context);
                break;
            case nameof(SuperDoctorOperatorActor):
                actor = CreateSuperDoctorOperatorActor(Context);
                break;
            default:
                actor = Nobody.Instance;
                break;
        }
        return actor;
    }

    private IActorRef CreateSuperDoctorMapActor(IUntypedActorContext context)
    {
        var props = SuperDoctorMapActor.CreateProps(_superDoctorOptions, _logFileService);
        // ActorOf is called without a name, so Akka assigns one and the actor becomes a child of
        // the passed context.
        return context.ActorOf(props);
    }

    private IActorRef CreateSuperDoctorOperatorActor(IUntypedActorContext context)
    {
        var props = SuperDoctorOperatorActor.CreateProps(_superDoctorOptions, _logFileService);
        return context.ActorOf(props);
    }
}
