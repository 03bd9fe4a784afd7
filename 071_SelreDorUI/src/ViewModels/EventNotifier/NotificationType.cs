/*
 * Fixed set of four notification kinds. Each carries a numeric value and name for the base
 * enumeration, plus the alert style and icon that the event notifier renders.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Components;
namespace SelreDor.UI.ViewModels.EventNotifier;

public sealed class NotificationType : Enumeration
{
    public static readonly NotificationType SUCCESS = new(1, "SUCCESS", Style.SUCCESS, Components.Icon.SUCCESS);

    public static readonly NotificationType ERROR = new(2, "ERROR", Style.ERROR, Components.Icon.ERROR);

    public static readonly NotificationType INFO = new(3, "INFO", Style.INFO, Components.Icon.INFO);

    public static readonly NotificationType WARNING = new(4, "WARNING", Style.WARNING, Components.Icon.WARNING);

    public Style Style { get; }

    public string Icon { get; }

    private NotificationType() : base()
    {
    }

    private NotificationType(int value, string name, Style style, Icon icon) : base(value, name)
    {
        Style = style;
        // The icon is kept in its string form through an explicit conversion.
        Icon = (string)icon;
    }
}
