/*
 * Closed set of health provider states: the private constructor lets only the three static
 * instances declared here exist, each pairing a number with its name.
 */
using Ixdalin.Foundation;
// ReSharper disable InconsistentNaming

namespace Ixdalin.BelraRo.Akka.Features.Health
{
    public class HealthProviderState :Enumeration
    {
        private HealthProviderState(int value, string name): base(value, name) { }

        public static readonly HealthProviderState UNKNOWN  = new (0, nameof(UNKNOWN));
        public static readonly HealthProviderState DOWN     = new (1, nameof(DOWN));
        public static readonly HealthProviderState RUNNING  = new (2, nameof(RUNNING));
    }
}
