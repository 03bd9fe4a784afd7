/*
 * Contract for reading operating system details and for running a ServiceAction.
 */
using System.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.DTOs;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface IOperationalSystemService
{
    #region Actions

    IDictionary<string, OperationSystemDetails> GetOperationalSystemInfo();
    /// <summary>
    /// Returns the affected service's ServiceDetails; SystemProcessor calls this.
    /// </summary>
    ServiceDetails ExecuteServiceAction(ServiceAction serviceAction);

    #endregion
}
