/*
 * Base for the hubs: records each live connection id in a set the derived hub supplies, and logs
 * connects and disconnects with the hub's label and user name. Hub objects are created per call,
 * so the set passed in is shared static state, not per-instance data.
 */
using Microsoft.AspNetCore.SignalR;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelreDor.UI.SignalR
{
    public abstract class BaseHub : Hub
    {
        private readonly HashSet<string> _connectionIds;

        protected BaseHub(HashSet<string> connectionIds)
        {
            DisplayName = string.Empty;
            _connectionIds = connectionIds;
        }

        protected virtual string DisplayName { get; }

        public override Task OnConnectedAsync()
        {
            Log.Information(DisplayName + " " + (Context.User?.Identity?.Name) + " Connected");

            // Locked because connections open and close concurrently; HashSet ignores a repeated
            // id and a missing one on removal.
            lock (_connectionIds)
            {
                _connectionIds.Add(Context.ConnectionId);
            }

            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            try
            {
                Log.Information(DisplayName + " " + (Context.User?.Identity?.Name) + " Disconnected");
            }
            catch
            {
                // Fallback when building the named message throws.
                Log.Information(DisplayName + " Someone Disconnected");
            }
                 

            lock (_connectionIds)
            {
                _connectionIds.Remove(Context.ConnectionId);
            }

            return base.OnDisconnectedAsync(exception);
        }
    }
}
