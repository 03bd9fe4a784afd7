/*
 * Shared names: the actor system name and a configuration key.
 */
namespace Installation.Commander;

public struct Constants
{
    public const string ActorSystemName = "SystemManagement";
    public const string AkkaConfig = "AkkaConfig";
}
