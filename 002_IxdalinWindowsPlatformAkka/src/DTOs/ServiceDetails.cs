/*
 * Captures a service's name, display name and status so they can be passed on without the live
 * ServiceController. The implicit conversion reads those three properties once and maps the status
 * into a local enum. Convert applies that conversion to each element of an array. Both conversions
 * are marked Windows-only.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTOs
{
    using System.Linq;
    using System.Runtime.Versioning;

    public sealed record ServiceDetails(string ServiceName, string DisplayName, ServiceDetails.ServiceStatus Status)
    {
        public enum ServiceStatus
        {
            Paused = 0,
            Running = 1,
            Stopped = 2,
            Unknown = 3
        }

        /// <summary>
        /// True only for Running, while Paused, Stopped and Unknown all give false.
        /// </summary>
        public bool IsRunning => ServiceStatus.Running.Equals(Status);

        [SupportedOSPlatform("Windows")]
        public static implicit operator ServiceDetails(System.ServiceProcess.ServiceController serviceController)
        {
            var serviceName = serviceController.ServiceName;
            var displayName = serviceController.DisplayName;
            // Only Running, Stopped and Paused map directly, and pending states such as
            // StartPending or StopPending fall to Unknown.
            var status = serviceController.Status switch
            {
                System.ServiceProcess.ServiceControllerStatus.Running => ServiceStatus.Running,
                System.ServiceProcess.ServiceControllerStatus.Stopped => ServiceStatus.Stopped,
                System.ServiceProcess.ServiceControllerStatus.Paused => ServiceStatus.Paused,
                _ => ServiceStatus.Unknown
            };
            return new ServiceDetails(serviceName, displayName, status);
        }

        [SupportedOSPlatform("Windows")]
        public static ServiceDetails[] Convert(System.ServiceProcess.ServiceController[] serviceController)
        {
            // The explicit ServiceDetails result type makes the implicit conversion run on each
            // element. An empty input array gives an empty result array.
            return serviceController.Select<System.ServiceProcess.ServiceController, ServiceDetails>(selector => selector).ToArray();
        }
    }
}
