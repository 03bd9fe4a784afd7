/*
 * Configuration types that bind optional certificate identifiers for security settings.
 */
namespace SelreDor.UI.Akka.Configurations;

public sealed class Certificate
{
    public string? SubjectName { get; set; }
    public string? Thumbprint { get; set; }
}
