/*
 * Bindings use this converter to show an element only when an integer-backed status equals the
 * number given as a string ConverterParameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CallDetailRecordTracker.Controls
{
    public class StatusToVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Convert TaskProcessStatus value to Visibility value.
        /// value parameter store the TaskProcessStatus value.
        /// parameter stores the integer value of the target TaskProcessStatus enumeration value.
        /// </summary>
        public object Convert(object value,  Type targetType,object parameter,  System.Globalization.CultureInfo culture)
        {
            // The parameter must be a numeric string such as "1"; a null or non-numeric parameter
            // makes Parse throw. Example: status 1 with "1" gives Visible; status 3 with "1" gives
            // Collapsed.
            short statusEnumValue = Int16.Parse((string) parameter);//the target status value
            var curStatusValue = (int) value; //the current status value
            return curStatusValue == statusEnumValue
                       ? System.Windows.Visibility.Visible
                       : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,  object parameter, CultureInfo culture)
        {
           var visibility = (System.Windows.Visibility) value;
            var statusEnumValue = short.Parse((string) parameter);
            // Returns the parameter's number cast to TaskProcessStatus.
            return ((TaskProcessStatus) statusEnumValue);
        }
    }
}
