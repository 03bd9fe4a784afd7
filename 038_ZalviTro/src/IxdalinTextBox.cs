/*
 * A TextBox that changes only its default style key, so a theme style keyed by this type replaces
 * the stock look.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinTextBox : TextBox
    {
        static IxdalinTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinTextBox), 
                new FrameworkPropertyMetadata(typeof(IxdalinTextBox)));
        }
    }
}
