/*
 * One-way binding converter that returns a given percentage of the bound value, with the
 * percentage passed as the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

namespace ZalviTro
{
    /// <summary>
    /// Calculates percentage
    /// 
    /// params:
    ///     - value == value for claculation
    ///     - parameter == precentage
    /// </summary>
    [ValueConversion(typeof(Object), typeof(Double))]
    public class PercentageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            return System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter) / 100D;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                 System.Globalization.CultureInfo culture)
        {
            // No reverse conversion exists, so the converter suits only OneWay bindings.
            throw new System.NotImplementedException();
        }
    }
}
