namespace Ixdalin.BelraRo.Akka;

using Ixdalin.Foundation;

/// <summary>
///     BelraRo Health Provider current state.
/// </summary>
public class BelraRoHealthProviderState : Enumeration
{
    /// <summary>
    ///     Undetermined.
    /// </summary>
    public static readonly BelraRoHealthProviderState UNKNOWN = new BelraRoHealthProviderState(0, "UNKNOWN");

    /// <summary>
    ///     Not connected to IoT hub.
    /// </summary>
    public static readonly BelraRoHealthProviderState DOWN = new BelraRoHealthProviderState(1, "DOWN");

    /// <summary>
    ///     Connected and communicating.
    /// </summary>
    public static readonly BelraRoHealthProviderState RUNNING = new BelraRoHealthProviderState(2, "RUNNING");

    /// <summary>
    /// The private constructor limits the states to UNKNOWN (0), DOWN (1) and RUNNING (2).
    /// </summary>
    private BelraRoHealthProviderState(int value, string name) : base(value, name)
    {
    }
}
