/*
 * Describes a command that carries the actor reference it concerns.
 */
using Akka.Actor;

namespace Ixdalin.Foundation.Akka.Commands;

public interface IActorCommand
{
    IActorRef Actor { get; }
}
