/*
 * Rejects a bound path unless it is filled in, names a file that exists, and has a .csv, .xls or
 * .xlsx extension. The checks run in that order, and the message of the first failure is returned.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace UserImportTool.Controls.ValidationRules
{
    public class ValidFileName : ValidationRule
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null here and is reported as empty.
            var path = value as String;

            if (string.IsNullOrEmpty(path))
                return new ValidationResult(false, "Field cannot be empty.");

            if (!File.Exists(path))
                return new ValidationResult(false, "File does not exists.");

            // Lower-casing lets "DATA.XLSX" match ".xlsx" in the check below.
            var extension = Path.GetExtension(path).ToLowerInvariant();

            // check if valid file format, if not, then break
            if (!extension.Equals(".csv") && !extension.Equals(".xls") && !extension.Equals(".xlsx"))
                return new ValidationResult(false, "File type should be CSV, XLS or XSLX.");

            // go ahead
            return new ValidationResult(true, null);
        }
    }
}
