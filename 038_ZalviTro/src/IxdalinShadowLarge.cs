/*
 * A plain Control with no logic; its whole appearance comes from a theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinShadowLarge : Control
    {
        static IxdalinShadowLarge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinShadowLarge),
                new FrameworkPropertyMetadata(typeof(IxdalinShadowLarge)));
        }
    }
}
