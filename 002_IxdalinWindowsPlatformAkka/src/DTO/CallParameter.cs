/*
 * Pairs a parameter name with an optional value that defaults to null.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    public record CallParameter(string Parameter, object? Value = null);
    
}
