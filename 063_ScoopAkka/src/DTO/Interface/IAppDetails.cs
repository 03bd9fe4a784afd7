namespace Scoop.Akka.DTO.Interface;

/// <summary>
///     <p>
///         This interface will represent the app returned by scoop with all its details
///     </p>
/// </summary>
public interface IAppDetails : IAppElement
{
    /// <summary>
    /// Extends the basic name and version with the owner.
    /// </summary>
    string Owner { get; }
}
