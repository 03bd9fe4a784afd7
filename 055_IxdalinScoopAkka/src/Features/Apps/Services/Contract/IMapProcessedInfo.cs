/*
 * Contract that turns a finished process sequence's output into app details keyed by app name.
 */
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;


namespace Ixdalin.Scoop.Akka.Features.Apps.Services.Contract;

public interface IMapProcessedInfo
{
   bool TryGetAppsDetails(ProcessSequenceExecuted msg, out IDictionary<string, AppDetails> apps);
}
