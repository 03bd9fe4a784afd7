using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinCheckBox : CheckBox
    {
        static IxdalinCheckBox()
        {
            // Keys the default style to this type, so the theme's IxdalinCheckBox style applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinCheckBox),
                    new FrameworkPropertyMetadata(typeof(IxdalinCheckBox)));
        }
    }
}
