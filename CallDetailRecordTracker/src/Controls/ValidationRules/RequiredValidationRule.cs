/*
 * Fails with "Field cannot be empty." when the value is null, an empty string, or not a string at
 * all, since the as-cast yields null; a string of spaces passes.
 */
using System.Globalization;
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls.ValidationRules
{
    /// <summary>
    /// Determines whether the specified value is a null or empty string.
    /// </summary>
    /// 
    public class RequiredValidationRule : ValidationRule
    {

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                return new ValidationResult(false,"Field cannot be empty.");
            }
            return new ValidationResult(true, null);
        }
    }
}
