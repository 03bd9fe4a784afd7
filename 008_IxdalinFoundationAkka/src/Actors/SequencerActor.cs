/*
 * Processes each item of a received sequence in turn, sending itself alternating Execute and
 * Executed signals so every item takes its own mailbox turn. A sequence is queued whole and its
 * sender kept; once the queue empties, the completion hook runs and the actor accepts sequences
 * again.
 */
using System.Collections.Generic;
using Akka.Actor;
using Ixdalin.Foundation.Akka.Commands;

namespace Ixdalin.Foundation.Akka.Actors;

public abstract class SequencerActor<T, TSequence> : ReceiveActor
    where TSequence : Sequence<T>
{
    protected abstract void OnMessageAsync(T message);
    protected abstract void OnSequenceExecuted();

    protected SequencerActor()
    {
        Messages = new Queue<T>();
        
        Become(ReadyToExecute);
    }
    
    private void Executing()
    {
        Receive<ExecutionState>(msg =>
        {
            // An empty sequence ends here on its first signal, running the completion hook without
            // processing any item.
            if (Messages.Count == 0)
            {
                OnSequenceExecuted();
            
                Become(ReadyToExecute);
                return;
            }
            
            switch (msg)
            {
                case ExecutionState.Execute:
                    var message = Messages.Dequeue();
                    OnMessageAsync(message);
                    Self.Tell(ExecutionState.Executed);                    
                    break;
                case ExecutionState.Executed:
                    Self.Tell(ExecutionState.Execute);
                    break;
            }
        });
    }

    protected Queue<T> Messages { get; }

    private void ReadyToExecute()
    {
        Receive<TSequence>(msg =>
        {
            SequenceSender = Sender;
            
            foreach(var message in msg.Messages)
            {
                Messages.Enqueue(message);
            }
            
            // Executing registers no sequence handler, so sequences arriving mid-run go unhandled.
            Become(Executing);
            Self.Tell(ExecutionState.Execute);
        });
    }
    
    protected IActorRef? SequenceSender { get; set; }
    
    protected enum ExecutionState { Execute, Executed }
}
