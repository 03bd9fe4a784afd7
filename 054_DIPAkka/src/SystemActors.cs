using Akka.Actor;

namespace DIP.Akka;

/// <summary>
/// Selection by path only reaches an actor created at top level under the name PlatformInfo.
/// </summary>
internal static class SystemActors
{
    /// <summary>
    /// Gets the platform info actor reference.
    /// </summary>
    /// <param name="context">The current actor context.</param>
    /// <returns>The actor selection.</returns>
    public static ICanTell PlatformInfoActor(IUntypedActorContext context)
        => context.System.ActorSelection("akka://" + context.System.Name + "/user/PlatformInfo");
}
