/*
 * Requests the list of installed applications, tagged with the requestor id that the resulting
 * MappedAppsInstalled event carries back.
 */
using System;

namespace Scoop.Akka.Messages.Commands
{
    [Serializable]
    public record MapAppsInstalled
    {
        public static readonly string Topic = nameof(MapAppsInstalled);

        /// <summary>
        /// Http request id.
        /// </summary>
        private readonly Guid _requestorId;

        public MapAppsInstalled(Guid requestorId)
        {
            _requestorId = requestorId;
        }

        /// <summary>
        /// Without an id, a fresh random Guid is used.
        /// </summary>
        public MapAppsInstalled() : this(Guid.NewGuid()) { }

        /// <summary>
        /// The http request id.
        /// </summary>
        public Guid RequestorId
        {
            get
            {
                return _requestorId;
            }
        }
    }
}
