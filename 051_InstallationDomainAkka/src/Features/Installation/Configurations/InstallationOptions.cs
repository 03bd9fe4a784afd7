namespace InstallationDomain.Akka.Features.Installation.Configurations;

/// <summary>
///     The options to store installation specific configuration data.
/// </summary>
public class InstallationOptions
{
    /// <summary>
    ///     The options key corresponding with the configuration section with same name.
    /// </summary>
    public static string Options = "Installation";

    /// <summary>
    ///     Gets the commander component.
    /// </summary>
    public Component Commander { get; set; } = null!;

    /// <summary>
    ///     Gets the executor component.
    /// </summary>
    public Component Executor { get; set; } = null!;

    /// <summary>
    ///     Gets the cloud connector component.
    /// </summary>
    public Component CloudConnector { get; set; } = null!;

    /// <summary>
    ///     Gets the essential components.
    /// </summary>
    public IList<string> EssentialComponents => ["sudo", "scoop", "selredor-install-validation", "selredor-self-update-validation", "mosquitto", "selredor-commander", "selredor-executor"];

    /// <summary>
    ///     Gets the minimum timeout for commands.
    /// </summary>
    public TimeSpan MinimumTimeout { get; set; }

    /// <summary>
    ///     Gets the maximum timeout for commands.
    /// </summary>
    public TimeSpan MaximumTimeout { get; set; }

    /// <summary>
    ///     Gets the default timeout for commands.
    /// </summary>
    public TimeSpan DefaultTimeout { get; set; }

    /// <summary>
    ///     The maximum time to wait for a new service to start up.
    /// </summary>
    public TimeSpan StartServiceTimeout { get; set; }
}

/// <summary>
/// Represents a SelreDor Component.
/// </summary>
public class Component
{
    /// <summary>
    ///     The name of the component.
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    ///     The associated service of the component.
    /// </summary>
    public string Service { get; set; } = null!;
}
