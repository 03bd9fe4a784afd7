/*
 * Settings bound from the configuration section named by Options.
 */
using System;

namespace Ixdalin.CloudConnector.Akka.Configurations;

public class CloudConnectorOptions
{
    public static string Options = "CloudConnector";

    public TimeSpan TimeoutProvisioning { get; set; }
}
