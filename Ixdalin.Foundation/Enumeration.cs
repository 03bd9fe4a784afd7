using Newtonsoft.Json;

namespace Ixdalin.Foundation;

/// <summary>
/// Base of the enumeration classes: a value and a name, equal by type, value and name, so an
/// instance that crossed a serializer equals the static one.
/// </summary>
[Serializable]
public abstract class Enumeration : IEquatable<Enumeration>
{
    protected Enumeration()
    {
    }

    protected Enumeration(int value, string name)
    {
        Value = value;
        Name = name;
    }

    [JsonProperty]
    public int Value { get; private set; }

    [JsonProperty]
    public string Name { get; private set; } = string.Empty;

    public override string ToString() => Name;

    public bool Equals(Enumeration? other)
        => other is not null && GetType() == other.GetType() && Value == other.Value && Name == other.Name;

    public override bool Equals(object? obj) => Equals(obj as Enumeration);

    public override int GetHashCode() => System.HashCode.Combine(GetType(), Value, Name);

    public static bool operator ==(Enumeration? left, Enumeration? right) => left?.Equals(right) ?? right is null;

    public static bool operator !=(Enumeration? left, Enumeration? right) => !(left == right);
}

[Serializable]
public abstract class EnumerationWithDescription : Enumeration
{
    protected EnumerationWithDescription()
    {
    }

    protected EnumerationWithDescription(int value, string name, string description) : base(value, name)
    {
        Description = description;
    }

    [JsonProperty]
    public string Description { get; private set; } = string.Empty;
}
