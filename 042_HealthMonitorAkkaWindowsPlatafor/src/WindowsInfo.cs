/*
 * Holds the name and unit labels for the uptime metric reading.
 */
namespace HealthMonitor.Akka.WindowsPlataform;

public struct WindowsInfo
{
   public struct UpTime 
   {
      public const string Name = "Up_Time";
      public const string Unit = "Hours";
   }
}
