using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ZalviTro
{
    /// <summary>
    /// GENERAL CONVERTER, THAT CONVERS/RENDER MARGINS BETWEEN COMPONENTS EXAMINING DATA
    /// 
    ///     params:
    ///             - params[0] - value for examination
    ///             - params[1] - string content for examination (if we don`t have any text, other side 
    ///                                                             don`t have any sens)
    ///             - params[2] - secondary spacer element margin [left|right](if we are controling left side, secondary margin
    ///                                                         belongs to right margin)
    ///             - params[3] - margin for the arrow 
    ///             
    ///             * example
    ///                      - segment:
    ///                                <Setter Property="Margin" >
    ///                                    <Setter.Value>
    ///                                     <MultiBinding Converter="{StaticResource InnerGapConverter}">
    ///                                         <Binding RelativeSource="{RelativeSource AncestorType={x:Type Button}, Mode=FindAncestor}" 
    ///                                                  Path="IsPressed"/>
    ///                                         <Binding RelativeSource="{RelativeSource AncestorType={x:Type Button}, Mode=FindAncestor}" 
    ///                                                  Path="Content"/>
    ///                                         <Binding RelativeSource="{RelativeSource AncestorType={x:Type Button}, Mode=FindAncestor}" 
    ///                                                  Path="Margin.Right"/>
    ///                                         <Binding  Path="Left" Source="{x:Static SystemParameters.IconMetrics}"/>
    ///                                     </MultiBinding>
    ///                                    </Setter.Value>
    ///                                </Setter>
    /// </summary>
    [ValueConversion(typeof(System.Object[]), typeof(Double))]
    public class InnerGapConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns the arrow margin in value[3] only when value[0] is a nonzero double, value[1]
        /// has non-empty text and value[2] is not null. Every other case gives 0.0. At least four
        /// values are expected.
        /// </summary>
        public Object Convert(Object[] value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value == null)
                return 0.0D;

            // The UnsetValue checks run before any cast, because unboxing UnsetValue to double
            // throws.
            if (value[0] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[1] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[2] == DependencyProperty.UnsetValue)
                return 0.0D;

            if (value[3] == DependencyProperty.UnsetValue)
                return 0.0D;
            
            // Null has to be rejected here, since the unboxing cast below throws on null.
            if (value[0] == null)
                return 0.0D;

            if ((double)value[0] == 0.0D)
                return 0.0D;

            // ToString is called only after the null test. Empty text counts the same as no
            // content.
            if (value[1] == null || System.String.IsNullOrEmpty(value[1].ToString()))
                return 0.0D;

            if (value[2] == null)
                return 0.0D;
            
            // value[3] must be a boxed double. Any other numeric type throws InvalidCastException.
            return (double)value[3];
        }

        /// <summary>
        /// The conversion is one-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter,
                                 System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

}
