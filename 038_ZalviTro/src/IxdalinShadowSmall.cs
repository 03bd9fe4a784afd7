/*
 * A plain Control with no logic; its whole appearance comes from a theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinShadowSmall : Control
    {
        static IxdalinShadowSmall()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinShadowSmall),
                new FrameworkPropertyMetadata(typeof(IxdalinShadowSmall)));
        }
    }
}
