/*
 * Holds an optional certificate reference for security configuration.
 */
namespace SelreDor.UI.Akka.Configurations;

public sealed class SecurityOptions
{
    public static string Options = "Security";

    public Certificate? Certificate { get; set; }
}
