/*
 * Converts a bool for WPF bindings into opacity: true gives 0.0 and false, null or any non-bool
 * gives 1.0; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VELTATIA.Utils
{
    public class BooleanToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue && boolValue)
                return 0.0; // 选中时完全透明
            return 1.0; // 未选中时完全可见
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
