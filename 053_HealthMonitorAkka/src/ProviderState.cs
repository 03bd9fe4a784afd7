/*
 * Closed set of provider states built on Enumeration, with values 0, 1 and 2; the private
 * constructor blocks any others.
 */
using Ixdalin;
using Ixdalin.Foundation;

namespace HealthMonitor.Akka
{
    public class ProviderState : Enumeration
    {
        private ProviderState(int value, string name):base(value,name){}

        public static readonly ProviderState DOWN = new ProviderState(0, nameof(DOWN));
        public static readonly ProviderState RUNNING = new ProviderState(1, nameof(RUNNING));
        public static readonly ProviderState UNKNOWN = new ProviderState(2, nameof(UNKNOWN));
    }
}
