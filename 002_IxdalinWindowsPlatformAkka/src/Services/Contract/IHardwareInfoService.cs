/*
 * Contract for reading hardware details and per-drive details, the latter keyed by string.
 */
using System.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface IHardwareInfoService
{
    #region Actions

    HardwareDetails GetHardwareInfo();
    IDictionary<string, HardwareDriveDetails> GetHardDriveInfos();

    #endregion
}
