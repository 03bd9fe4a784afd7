/*
 * Polling timings bound from the configuration section named by Options.
 */
namespace CloudConnector.Akka.Configurations;

internal class CloudConnectorOptions
{
    public static string Options = "CloudConnector";
    public TimeSpan InitialDelay { get; set; }
    public TimeSpan PoolingInterval { get; set; }
}
