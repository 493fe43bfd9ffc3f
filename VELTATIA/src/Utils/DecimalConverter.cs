using System;
using System.Globalization;
using System.Windows.Data;
using System.Linq;

namespace VELTATIA.Utils
{
    /// <summary>
    /// Shows doubles as text with three decimals and turns typed text back into a double while the
    /// user is still editing.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed double or the cast throws. Invariant culture keeps '.' as the
            // separator. For example, 1.5 gives "1.500" and null gives "0.000".
            return value != null ? ((double)value).ToString("F3", CultureInfo.InvariantCulture) : "0.000";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string input, text ending in '.', and unparsable text all return DoNothing, so
            // the source keeps its previous value.
            if (value is string strValue)
            {
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    return 0.0; // 如果字符串为空，返回 0
                }

                // 检查小数点的数量
                int decimalPointCount = strValue.Count(c => c == '.');
                // Assumes the extra dot was the last character typed and drops it before parsing.
                // For example, "1.2." returns 1.2.
                if (decimalPointCount > 1)
                {
                    // 删除多余的小数点
                    strValue = strValue.Substring(0, strValue.Length - 1);
                }

                // 检查小数点位于末尾的情况
                if (decimalPointCount == 1 && strValue.TrimStart().EndsWith("."))
                {
                    // 检查小数点之前是否都是数字
                    if (!strValue.All(char.IsDigit) || !strValue.Substring(1).All(char.IsDigit))
                    {
                        // 如果小数点前面不全是数字，将值设置为 DoNothing
                        return Binding.DoNothing;
                    }
                    // 否则继续保留小数点
                }

                // 尝试将字符串转换为 double 类型
                if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var doubleValue))
                {
                    // Parsed with the invariant culture, the one Convert formats with, so '.' is
                    // the decimal point whatever the current culture.
                    return doubleValue;
                }
            }

            // 返回 DoNothing，防止进一步的绑定更新
            return Binding.DoNothing;
        }
    }
}
