using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ZalviTro
{
    /// <summary>
    /// HEADER CONVERTER, THAT CONVERS/RENDER MARGINS BETWEEN COMPONENTS EXAMINING DATA
    /// 
    ///     params:
    ///             - params[0] - value for examination
    ///             - params[1] - string firstRow for examination
    ///             - params[2] - string secondRow for examination (if we don`t have any text, other side 
    ///                                                             don`t have any sens)
    ///             - params[3] - secondary spacer element margin [left|right](if we are controling left side, secondary margin
    ///                                                         belongs to right margin)
    ///             - params[4] - margin for the arrow
    /// </summary>
    [ValueConversion(typeof(System.Object[]), typeof(Double))]
    public class HeaderInnerGapConverter : IMultiValueConverter
    {
        /// <summary>
        /// Works like InnerGapConverter but with two text rows. It returns value[4] only when
        /// value[0] is a nonzero double, value[3] is not null and at least one row has text.
        /// Otherwise it gives 0.0. Five values are expected.
        /// </summary>
        public Object Convert(Object[] value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value == null)
                return 0.0D;

            if (value[0] == DependencyProperty.UnsetValue)
                return 0.0D;

            // Only both rows unset returns here. A single unset row passes on to the text test
            // below.
            if (value[1] == DependencyProperty.UnsetValue &&
                value[2] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[3] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[4] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[0] == null)
                return 0.0D;

            if ((double)value[0] == 0.0D)
                return 0.0D;

            // One row with text is enough. For example, first row "" with second row "Orders"
            // returns value[4].
            if ((value[1] == null || System.String.IsNullOrEmpty(value[1].ToString())) &&
                (value[2] == null || System.String.IsNullOrEmpty(value[2].ToString())))
                return 0.0D;

            if (value[3] == null)
                return 0.0D;

            // value[4] must be a boxed double.
            return (double)value[4];           
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter,
                                 System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
