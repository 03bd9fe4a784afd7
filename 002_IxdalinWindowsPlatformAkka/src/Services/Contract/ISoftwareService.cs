/*
 * Contract for reading installed software details, keyed by string.
 */
using System.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface ISoftwareService
{
    #region Actions

    IDictionary<string, SoftwareDetails> GetSoftwaresInfo();

    #endregion
}
