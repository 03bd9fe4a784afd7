using System.Collections.ObjectModel;

namespace Ixdalin.Ditto.Akka.Payloads.Contract;

/// <summary>
/// The definition ids of a function block, written as a JSON array.
/// </summary>
internal sealed class DittoDefinition<T>(params T[] definitions) : ReadOnlyCollection<T>(definitions);
