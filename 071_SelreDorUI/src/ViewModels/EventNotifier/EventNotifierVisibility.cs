/*
 * Closed set of two visibility values, SHOW (1) and HIDE (2). Each carries a CSS class name in
 * Style, and the private constructors stop any other instances from being made.
 */
using Ixdalin.Foundation;

namespace SelreDor.UI.ViewModels.EventNotifier
{
    public class EventNotifierVisibility : Enumeration
    {
        private EventNotifierVisibility() { }
        private EventNotifierVisibility(int value, string name, string style) : base(value, name) { Style = style; }

        public string Style { get; }

        public static readonly EventNotifierVisibility
            SHOW = new(1, nameof(SHOW), "show"),
            HIDE = new(2, nameof(HIDE), "hide");
    }
}
