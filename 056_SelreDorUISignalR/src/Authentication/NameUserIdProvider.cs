/*
 * Gives SignalR each connection's user id as its identity name, null without a user or identity.
 */
using Microsoft.AspNetCore.SignalR;

namespace SelreDor.UI.SignalR.Authentication
{
    public class NameUserIdProvider : IUserIdProvider
    {
        public string GetUserId(HubConnectionContext connection)
        {
            return connection.User?.Identity?.Name;
        }
    }
}
