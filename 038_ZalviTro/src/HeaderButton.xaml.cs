/*
 * Gives a Button two text rows, a vector geometry, an image height and a content padding as
 * dependency properties, so a theme template can bind to them. The static constructor registers
 * all five properties and keys the default style to this type. The CLR properties only forward to
 * GetValue and SetValue, so bindings and styles that set the values skip these accessors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalviTro
{
    public class IxdalinHeaderButton : Button
    {
        public static readonly DependencyProperty ContentFirstRowProperty;
        public string ContentFirstRow
        {
            // "as string" gives null instead of throwing when the stored value is not a string;
            // when unset, the registered String.Empty default comes back.
            get { return GetValue(ContentFirstRowProperty) as string; }
            set { SetValue(ContentFirstRowProperty, value); }
        }

        public static readonly DependencyProperty ContentSecondRowProperty;
        public string ContentSecondRow
        {
            get { return GetValue(ContentSecondRowProperty) as string; }
            set { SetValue(ContentSecondRowProperty, value); }
        }

        public static readonly DependencyProperty PathDataProperty;
        public Geometry PathData
        {
            // Returns null until PathData is set, matching the registered default.
            get { return (Geometry)GetValue(PathDataProperty); }
            set { SetValue(PathDataProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty;
        public double ImageHeight
        {
            // The NaN default lets an unset height be told apart from an explicit 0.
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public static readonly DependencyProperty ContentPaddingProperty;
        public double ContentPadding
        {
            get { return (double)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// The static constructor runs once before the type is first used, so the readonly property
        /// fields are filled before any instance reads them.
        /// </summary>
        static IxdalinHeaderButton()
        {
            ContentFirstRowProperty = DependencyProperty.Register("ContentFirstRow", typeof(string),
                typeof(IxdalinHeaderButton), new FrameworkPropertyMetadata(String.Empty));

            ContentSecondRowProperty = DependencyProperty.Register("ContentSecondRow", typeof(string),
                typeof(IxdalinHeaderButton), new FrameworkPropertyMetadata(String.Empty));

            PathDataProperty = DependencyProperty.Register("PathData", typeof(Geometry),
                typeof(IxdalinHeaderButton), new FrameworkPropertyMetadata(null));

            // The registered type must be double to match the CLR property; Register checks the
            // default against it, and NaN is a valid double default.
            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(Double),
                typeof(IxdalinHeaderButton), new FrameworkPropertyMetadata(Double.NaN));

            ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Double),
                typeof(IxdalinHeaderButton), new FrameworkPropertyMetadata(Double.NaN));

            // Without this override the control would take the ordinary Button style; with it, WPF
            // looks for a theme style keyed by IxdalinHeaderButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxdalinHeaderButton),
                    new FrameworkPropertyMetadata(typeof(IxdalinHeaderButton)));
        }
    }
}
