/*
 * Gives a GroupBox a geometry, an image height and a content padding as dependency properties for
 * its theme template to bind to. The static constructor registers them with null and NaN defaults
 * and keys the default style to this type, so the theme's style takes over from the stock GroupBox
 * one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ZalviTro
{
    public class IxdalinGroupBox : GroupBox
    {
        public static readonly DependencyProperty PathDataProperty;
        public Geometry PathData
        {
            get { return (Geometry)GetValue(PathDataProperty); }
            set { SetValue(PathDataProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty;
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public static readonly DependencyProperty ContentPaddingProperty;
        public double ContentPadding
        {
            get { return (double)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        static IxdalinGroupBox()
        {
            // The owner type is IxdalinGroupBox, so this PathData registration is separate from
            // the button classes' properties of the same name.
            PathDataProperty = DependencyProperty.Register("PathData", typeof(Geometry),
                typeof(IxdalinGroupBox), new FrameworkPropertyMetadata(null));

            // NaN defaults leave ImageHeight and ContentPadding recognisably unset rather than
            // zero.
            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(Double),
                typeof(IxdalinGroupBox), new FrameworkPropertyMetadata(Double.NaN));

            ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Double),
                typeof(IxdalinGroupBox), new FrameworkPropertyMetadata(Double.NaN));

            // Must run after any code that expects the theme style, since it is what routes the
            // lookup to the IxdalinGroupBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinGroupBox),
                    new FrameworkPropertyMetadata(typeof(IxdalinGroupBox)));
        }
    }
}
