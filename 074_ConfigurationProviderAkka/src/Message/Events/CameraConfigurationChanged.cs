/*
 * Carries the outcomes of camera lookups as messages: a change event naming a path and an
 * encryption flag, and two mapped-result records, one for provider cameras and one for
 * configuration cameras. Each result record pairs the requester's Guid with a Result that holds
 * either the camera list or an exception.
 */
using Ixdalin.Foundation;

namespace ConfigurationProvider.Akka.Message.Events
{
    public sealed record CameraConfigurationChanged(Guid RequesterId, string FullPath, bool IsEncrypted);

    public sealed record MappedProviderCameraInfo
    {
        /// <summary>
        /// The constructor that is called decides the Result case: a camera list gives Ok, and an
        /// exception gives Error.
        /// </summary>
        public MappedProviderCameraInfo(Guid requesterId, IEnumerable<CameraInfo> result)
        {
            RequesterId = requesterId;
            Info = Result.Ok<IEnumerable<CameraInfo>, Exception>(result);
        }

        public MappedProviderCameraInfo(Guid requesterId, Exception error)
        {
            RequesterId = requesterId;
            Info = Result.Error<IEnumerable<CameraInfo>, Exception>(error);
        }

        public Guid RequesterId { get; }

        public Result<IEnumerable<CameraInfo>, Exception> Info { get; }
    }

    public sealed record MappedConfigurationCameraInfo
    {
        public MappedConfigurationCameraInfo(Guid requesterId, IEnumerable<CameraInfo> result)
        {
            RequesterId = requesterId;
            Info = Result.Ok<IEnumerable<CameraInfo>, Exception>(result);
        }

        public MappedConfigurationCameraInfo(Guid requesterId, Exception error)
        {
            RequesterId = requesterId;
            Info = Result.Error<IEnumerable<CameraInfo>, Exception>(error);
        }

        public Guid RequesterId { get; }

        public Result<IEnumerable<CameraInfo>, Exception> Info { get; }
    }
}
