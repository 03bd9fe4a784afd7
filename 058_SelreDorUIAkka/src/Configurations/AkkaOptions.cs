/*
 * Settings from the Akka section: a settable config file and a fixed actor system name.
 */
namespace SelreDor.UI.Akka.Configurations
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class AkkaOptions
    {
        public static string Options = "Akka";

        public string ActorSystemName => "SystemManagementUI";
        public string ConfigFile { get; set; }
    }
}
