using System;

namespace Scoop.Akka.DTO.Interface;

/// <summary>
///     <p>
///         This interface will represent the part of the app that were the basics infos
///     </p>
/// </summary>
public interface IAppElement
{
    /// <summary>
    /// Name and version are the minimum every app entry exposes.
    /// </summary>
    string Name { get; }

    string Version { get; }
}
