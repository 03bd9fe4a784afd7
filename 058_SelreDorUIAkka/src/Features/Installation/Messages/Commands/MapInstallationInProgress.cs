/*
 * Command record with a correlation id; the parameterless constructor generates a fresh one.
 */
namespace SelreDor.UI.Akka.Features.Installation.Messages.Commands;
public sealed record MapInstallationInProgress(Guid CorrelationId) 
{
    public static string TOPIC => "MapInstallationInProgress";

    public MapInstallationInProgress() :this(  Guid.NewGuid()) { }
};
