namespace SharedDomain.Builder;

/// <summary>
/// A builder that makes one <typeparamref name="T"/> from the values set on it.
/// </summary>
public interface IBuilder<out T>
{
    T Build();
}
