/*
 * Icon names form a closed set of instances: the private constructor allows only the static fields
 * below. Each instance carries the CSS class name that markup receives through the implicit string
 * conversion or ToString.
 */
namespace SelreDor.UI.Components;

/// <summary>
/// Icon names; each one converts to the CSS class that the stylesheet draws.
/// </summary>
public sealed class Icon
{
    /// <summary>
    /// The CSS class name, which is empty only for NONE.
    /// </summary>
    private readonly string _name;

    /// <summary>
    /// The constructor is private, so no icon can exist beyond the fields below. Equals is not
    /// overridden, so icons compare by reference.
    /// </summary>
    private Icon(string name) => _name = name;

    /// <summary>
    /// NONE converts to an empty class name rather than to null.
    /// </summary>
    public static readonly Icon NONE = new(string.Empty);
    public static readonly Icon ABORT = new("icon-abort");
    public static readonly Icon ADD = new("icon-add");
    public static readonly Icon CALENDAR = new("icon-calendar");
    public static readonly Icon CHECK = new("icon-check");
    public static readonly Icon CLOSE = new("icon-close");
    public static readonly Icon CLOSE_SMALL = new("icon-close-small");
    public static readonly Icon DOWN = new("icon-down");
    public static readonly Icon DOWNLOAD = new("icon-download");
    public static readonly Icon EDIT = new("icon-edit");
    public static readonly Icon ERROR = new("icon-error");
    public static readonly Icon GARTEVO = new("icon-gartevo");
    public static readonly Icon GLOBE = new("icon-globe");
    public static readonly Icon INFO = new("icon-info");
    public static readonly Icon ISCSI = new("icon-iscsi");
    public static readonly Icon LOADING = new("icon-loading");
    public static readonly Icon LOCK = new("icon-lock");
    public static readonly Icon NETWORK = new("icon-network");
    public static readonly Icon RELEASE_NOTES = new("icon-release-notes");
    public static readonly Icon SHARE = new("icon-share");
    public static readonly Icon SUCCESS = new("icon-success");
    public static readonly Icon UP = new("icon-up");
    public static readonly Icon VRM = new("icon-vrm");
    public static readonly Icon WARNING = new("icon-warning");

    /// <summary>
    /// This lets an Icon go where a string is expected, such as the IconName of Icons.Icon. A null
    /// Icon converts to null, not to an empty string.
    /// </summary>
    public static implicit operator string(Icon icon) => icon?._name;

    public override string ToString() => _name;
}
