/*
 * A ToggleButton whose only change is keying its default style to its own type, so the theme
 * supplies its look while toggling stays ToggleButton's.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinHeaderButtonSideMenu : System.Windows.Controls.Primitives.ToggleButton
    {
        static IxdalinHeaderButtonSideMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinHeaderButtonSideMenu),
                    new FrameworkPropertyMetadata(typeof(IxdalinHeaderButtonSideMenu)));
        }
    }
}
