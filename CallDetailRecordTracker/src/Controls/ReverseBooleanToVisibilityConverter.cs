/*
 * Converts a bool or nullable bool to Visible for true and Collapsed for false, treating null or
 * any other value as false. A parameter string that Boolean.Parse reads as true inverts the
 * result. ConvertBack maps Visible to true and everything else to false, with the same inversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CallDetailRecordTracker.Controls
{
    public sealed class ReverseBooleanToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {

            bool input = false;
            if (value is bool)
            {
                input = (bool)value;
            }
            else if (value is bool?)
            {
                input = ((bool?)value).GetValueOrDefault();
            }

            // The parameter must be a string such as "True" or "false"; for example, value true
            // with parameter "True" yields Collapsed.
            if (parameter != null && Boolean.Parse((String)parameter))
            {
                input = !input;
            }

            if (input)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {

            bool input = value is Visibility && (Visibility)value == Visibility.Visible;
            if (parameter != null && Boolean.Parse(parameter.ToString()))
            {
                input = !input;
            }

            return input;

        }

        #endregion
    }
}
