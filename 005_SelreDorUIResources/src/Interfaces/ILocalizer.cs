namespace SelreDor.UI.Resources.Interfaces;

public interface ILocalizer<T> where T : new()
{
    string GetString(string key);
    string GetString(string key, params object[] arguments);
    /// <summary>
    /// Localizer&lt;T&gt; declares its own Keys, which replaces this default body.
    /// </summary>
    public T Keys => new T(); // this is done so you can access string key via _localizer.Keys.Key instead of using magic strings
}
