/*
 * Record carrying one remote ID, held in a field behind an init-only property.
 */
using System;

namespace CloudConnector.Akka.ValueObject
{
    public record RegistrationData(String RemoteID)
    {
        private readonly String _remoteID = RemoteID;

        public String RemoteID { get => _remoteID; init => _remoteID = value; }
    }
}
