/*
 * Message carrying an actor reference; a null reference is rejected when the message is built.
 */
using Akka.Actor;

using System;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public class WatchMe
    {
        public WatchMe(IActorRef actor) => Actor = actor.ThrowIfNull();

        public IActorRef Actor { get; }
    }
}
