/*
 * Validates text as a number in the inclusive range Min to Max, parsed with the given culture:
 * empty text passes, out-of-range numbers fail with a message formatted from Min and Max, and
 * null, non-string or unparsable input fails with the exception's message. With Min 0 and Max 10,
 * "10" passes and "10.5" fails.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using App.Strings;

namespace VELTATIA.Utils
{
    public class NumberRangeValidationRule : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double number = 0;
            try
            {
                if (((string)value).Length > 0)
                {
                    number = Double.Parse((String)value, cultureInfo);
                    if (number < Min || number > Max)
                    {
                        return new ValidationResult(false, string.Format(StringPool.GetString226(), Min, Max));
                    }
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }

            return ValidationResult.ValidResult;
        }
    }
}
