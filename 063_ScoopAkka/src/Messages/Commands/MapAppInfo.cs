using System;

namespace Scoop.Akka.Messages.Commands
{
    /// <summary>
    /// Requests the Scoop information of the given application.
    /// </summary>
    [Serializable]
    public record MapAppInfo
    {
        public static readonly string Topic = nameof(MapAppInfo);

        /// <summary>
        /// Http request id.
        /// </summary>
        private readonly Guid _requestorId;

        /// <summary>
        /// The parsed input of application command string. 
        /// </summary>
        private readonly string _appName;

        /// <summary>
        /// The requestor id is copied into the published result event, so callers match replies by
        /// it.
        /// </summary>
        public MapAppInfo(Guid requestorId, string appName)
        {
            _requestorId = requestorId;
            _appName = appName;
        }

        /// <summary>
        /// Each call gets a fresh random requestor id, which keeps it distinct as a key in the
        /// worker table of ScoopInfoActor, where a pending duplicate would throw.
        /// </summary>
        public MapAppInfo(string AppName) : this(Guid.NewGuid(), AppName) { }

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

        /// <summary>
        /// The application name.
        /// </summary>
        public string AppName
        {
            get
            {
                return _appName;
            }
        }

    }
}
