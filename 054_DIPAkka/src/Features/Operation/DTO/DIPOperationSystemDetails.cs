namespace DIP.Akka.Features.Operation.DTO
{
    using System;

    /// <summary>
    /// Details in the operating system.
    /// </summary>
    /// <param name="Name">The operating system name.</param>
    /// <param name="Version">The operating system version.</param>
    /// <param name="BuildNumber">The build number of operating system.</param>
    /// <param name="PatchLevel">The patch level of operating system.</param>
    /// <param name="InstallDate">The installation date of operating system.</param>
    /// <param name="LastBootUpTimeStamp">The last boot time of operating system to compute the DIP uptime.</param>
    public sealed record DIPOperationSystemDetails(
       string Name, 
       string Version, 
       string BuildNumber, 
       string PatchLevel, 
       DateTime InstallDate, 
       long LastBootUpTimeStamp);
}
