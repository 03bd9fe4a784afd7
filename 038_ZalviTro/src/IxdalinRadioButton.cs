using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinRadioButton : RadioButton
    {
        static IxdalinRadioButton()
        {
            // Keys the default style to this type, so the theme's IxdalinRadioButton style
            // applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinRadioButton),
                    new FrameworkPropertyMetadata(typeof(IxdalinRadioButton)));
        }
    }
}
