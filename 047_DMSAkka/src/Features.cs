/*
 * Features keyed by name; each key becomes a JSON property name.
 */
namespace DMS.Akka;

public sealed class Features : Dictionary<string, Feature>
{
}
