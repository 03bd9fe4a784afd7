/*
 * One process-wide connection id set per hub; BaseHub fills them, helpers count them for logs.
 */
using System.Collections.Generic;

namespace SelreDor.UI.SignalR
{
    public static class ConnectedClients
    {
        public static HashSet<string> SoftwareHub_ConnectedIds = new();        

        public static HashSet<string> CloudConnectorHub_ConnectedIds = new();        

        public static HashSet<string> HardwareHub_ConnectedIds = new();
    }
}
