/*
 * Validates an executed process sequence, returning app details keyed by string or an exception.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Events;
using Scoop.Akka.DTO.Interface;

namespace Scoop.Akka.Services;

public interface IValidateProcessedInfo
{
    Result<IDictionary<String, IAppDetails>, Exception> Validate(ProcessSequenceExecuted msg);
}
