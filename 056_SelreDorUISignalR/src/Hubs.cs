/*
 * Enumeration entries pairing a number and name with a hub route path; CLOUD_CONNECTOR and
 * SOFTWARE are the predefined instances.
 */
using Ixdalin.Foundation;

namespace SelreDor.UI.SignalR
{
    public class Hubs : Enumeration
    {
        public Hubs()
        {

        }

        private Hubs(int value, string name, string url) : base(value, name) => URL = url.ThrowIfNull("url");

        public string URL { get; }

        public static readonly Hubs CLOUD_CONNECTOR = new(1, "CLOUD_CONNECTOR", "/cloudconnectorhub");
        public static readonly Hubs SOFTWARE = new(2, "SOFTWARE", "/softwarehub");
    }
}
