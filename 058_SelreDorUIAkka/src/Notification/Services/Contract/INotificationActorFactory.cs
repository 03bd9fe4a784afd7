using Akka.Actor;

namespace SelreDor.UI.Akka.Notification.Services.Contract
{
    /// <summary>
    /// Responsible for creating actors within the actor system.
    /// </summary>
    public interface INotificationActorFactory
    {
        /// <summary>
        /// Creates an actor based on the provided actor name, within the provided context.
        /// </summary>
        /// <param name="actorName">Name of Actor</param>
        /// <param name="context">Parent Context</param>
        IActorRef CreateActor(
            string actorName,
            IUntypedActorContext context);

        /// <summary>
        /// Creates an actor based on the provided actor name, within the provided actor system.
        /// </summary>
        /// <param name="actorName">Name of actor</param>
        /// <param name="system">Actor System</param>
        IActorRef CreateActor(
            string actorName,
            ActorSystem system);
    }
}
