using SelreDor.UI.Resources.Interfaces;
using Microsoft.Extensions.Localization;

namespace SelreDor.UI.Resources.Services;

public class Localizer<T> : ILocalizer<T> where T : new()
{
    private readonly IStringLocalizer<T> _stringLocalizer;


    /// <summary>
    /// Builds a new T on every access.
    /// </summary>
    public T Keys =>
        new T(); // this is done so you can access string key via _localizer.Keys.Key instead of using magic strings

    public Localizer(IStringLocalizer<T> stringLocalizer)
    {
        _stringLocalizer = stringLocalizer;
    }

    /// <summary>
    /// An unknown key returns the key text.
    /// </summary>
    public string GetString(string key)
    {
        return _stringLocalizer.GetString(key);
    }

    /// <summary>
    /// Arguments fill the translated text's format placeholders in order.
    /// </summary>
    public string GetString(string key, params object[] arguments)
    {
        return _stringLocalizer.GetString(key, arguments);
    }
}
