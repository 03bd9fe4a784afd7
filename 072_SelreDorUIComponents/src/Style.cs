/*
 * Colour styles form a closed set of instances, like Icon: the private constructor limits them to
 * the static fields. The implicit conversion hands their CSS class name to markup, and a null
 * Style converts to null.
 */
namespace SelreDor.UI.Components;

/// <summary>
/// Colour styles; each one converts to the CSS class that the stylesheet defines.
/// </summary>
public sealed class Style
{
    private readonly string _name;

    private Style(string name) => _name = name;

    /// <summary>
    /// NONE converts to an empty class name and is the default Style of Alert.
    /// </summary>
    public static readonly Style NONE = new(string.Empty);
    public static readonly Style ERROR = new("style-error");
    public static readonly Style ERROR_DARK = new("style-error-dark");
    public static readonly Style INFO = new("style-info");
    public static readonly Style SUCCESS = new("style-success");
    public static readonly Style SUCCESS_DARK = new("style-success-dark");
    public static readonly Style WARNING = new("style-warning");
    public static readonly Style WARNING_DARK = new("style-warning-dark");
    public static readonly Style WARNING_LIGHT = new("style-warning-light");

    public static implicit operator string(Style style) => style?._name;

    public override string ToString() => _name;
}
