/*
 * Configuration for the command and arguments used to trigger a shutdown.
 */
namespace SelreDor.UI.Akka.Configurations;

public sealed class RebootOptions
{
    public static string Options = "Reboot";

    public string ShutdownFileName { get; set; }
    public string ShutdownParameter { get; set; }
}
