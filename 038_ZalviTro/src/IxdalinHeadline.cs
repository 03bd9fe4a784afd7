using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    /// <summary>
    /// A heading label styled by the theme style keyed to its own type.
    /// </summary>
    public class IxdalinHeadline : Label
    {
        static IxdalinHeadline()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinHeadline),
                    new FrameworkPropertyMetadata(typeof(IxdalinHeadline)));
        }
    }
}
