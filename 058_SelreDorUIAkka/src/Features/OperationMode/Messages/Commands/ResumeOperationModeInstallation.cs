/*
 * A positional record that carries a name, a version and a timeout.
 */
namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands
{
  public sealed record ResumeOperationModeInstallation(
    string Name,
    string Version,
    TimeSpan Timeout);
}
