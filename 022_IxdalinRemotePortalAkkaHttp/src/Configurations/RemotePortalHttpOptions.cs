/*
 * Settings bound for the HTTP portal; Options names the configuration section they come from.
 */
namespace Ixdalin.RemotePortal.Akka.Http.Configurations
{
    public class RemotePortalHttpOptions
    {
        public static string Options = "RemotePortalHttp";

        public string? Url { get; set; }

        public string? CloudConnectorUrl { get; set; }
    }
}
