using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.DTOs;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Runtime.Versioning;
using System.ServiceProcess;

namespace Ixdalin.WindowsPlatform.Akka.Services;

/// <summary>
/// The operating system as WMI's Win32_OperatingSystem gives it, with the update build revision from the registry;
/// and the start, stop or restart of a Windows service.
/// </summary>
public class WindowsSystemInfoService : IOperationalSystemService
{
    /// <summary>
    /// The key under which the system is listed: one of the names that the consumers look the system up by
    /// (DIP's WindowsProcessor.Names, the UI's WindowsMapper.OperativeSystem).
    /// </summary>
    private const string OPERATION_SYSTEM_KEY = "Windows";

    [SupportedOSPlatform("Windows")]
    public IDictionary<string, OperationSystemDetails> GetOperationalSystemInfo()
    {
        IDictionary<string, OperationSystemDetails> operationSystems = new Dictionary<string, OperationSystemDetails>();

        var updateBuildRevision = Registry.GetValue($@"HKEY_LOCAL_MACHINE\{Windows.Key.Registry.CurrentVersionKey}",
            Windows.Query.Key.OperationSystem.UpdateBuildName, null)?.ToString();

        using var searcher = new ManagementObjectSearcher(Windows.Query.Scope.CIMV2, Windows.Query.OperatingSystem);
        foreach (ManagementBaseObject operationSystem in searcher.Get())
        {
            var installDate = ToDateTimeOffset(operationSystem[Windows.Query.Key.OperationSystem.InstallDate]?.ToString());
            var lastBootUpTime = ToDateTimeOffset(operationSystem[Windows.Query.Key.OperationSystem.LastBootUpTime]?.ToString());

            operationSystems[OPERATION_SYSTEM_KEY] = new OperationSystemDetails(
                operationSystem[Windows.Query.Key.OperationSystem.Name]?.ToString(),
                operationSystem[Windows.Query.Key.OperationSystem.Version]?.ToString(),
                operationSystem[Windows.Query.Key.OperationSystem.BuildNumber]?.ToString(),
                updateBuildRevision,
                installDate.LocalDateTime,
                lastBootUpTime.ToUnixTimeSeconds());
        }

        return operationSystems;
    }

    /// <summary>
    /// Waits up to the action's timeout for the service to reach the state asked for; a restart stops a running
    /// service first. A service that does not reach it in time throws.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public ServiceDetails ExecuteServiceAction(ServiceAction serviceAction)
    {
        using var service = new ServiceController(serviceAction.ServiceName);

        if (serviceAction.Action is ServiceAction.ActionService.Stop or ServiceAction.ActionService.Restart
            && service.Status != ServiceControllerStatus.Stopped)
        {
            service.Stop();
            service.WaitForStatus(ServiceControllerStatus.Stopped, serviceAction.Timeout);
        }

        if (serviceAction.Action is ServiceAction.ActionService.Start or ServiceAction.ActionService.Restart
            && service.Status != ServiceControllerStatus.Running)
        {
            service.Start();
            service.WaitForStatus(ServiceControllerStatus.Running, serviceAction.Timeout);
        }

        return service;
    }

    /// <summary>
    /// A CIM_DATETIME string (yyyyMMddHHmmss.ffffff and the UTC offset in minutes, e.g. 20240131093000.000000+060);
    /// none gives the default.
    /// </summary>
    private static DateTimeOffset ToDateTimeOffset(string cimDateTime)
    {
        if (string.IsNullOrEmpty(cimDateTime) || cimDateTime.Length < 25)
            return default;

        var time = DateTime.ParseExact(cimDateTime[..21], "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
        var offset = TimeSpan.FromMinutes(int.Parse(cimDateTime[21..], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture));
        return new DateTimeOffset(time, offset);
    }
}
