/*
 * Gives a Button a geometry, an image height and a content padding as dependency properties for
 * its theme template to bind to. The static constructor registers them with null and NaN defaults
 * and points the default style key at this type, so the theme's style replaces the ordinary Button
 * look.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalviTro
{
    public class IxdalinButton : Button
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

        static IxdalinButton()
        {
            // Registering the same property names as IxdalinHeaderButton is allowed because each
            // registration has a different owner type.
            PathDataProperty = DependencyProperty.Register("PathData", typeof(Geometry), 
                typeof(IxdalinButton), new FrameworkPropertyMetadata(null));

            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(Double),
                typeof(IxdalinButton), new FrameworkPropertyMetadata(Double.NaN));

            // NaN marks ContentPadding as unset, so a template can tell "not given" from 0.
            ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Double),
                typeof(IxdalinButton), new FrameworkPropertyMetadata(Double.NaN));

            // Keys the default style lookup to this type, so the theme must supply a style for
            // IxdalinButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinButton),
                    new FrameworkPropertyMetadata(typeof(IxdalinButton)));
        }
    }
}
