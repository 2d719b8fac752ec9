/*
 * WPF binding converter that scales a number by a ratio "a:b" given as the parameter, giving value
 * × a / b; it converts only one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Gives a share of a size: the parameter "1:44" turns 440 into 10.
    /// </summary>
    public sealed class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must hold a colon. Both parts parse with the invariant culture, so
            // "1.5:10" works in any locale, and a divisor of 0 gives infinity rather than an
            // exception.
            string[] ratio = ((string)parameter).Split(':');
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture)
                * double.Parse(ratio[0], CultureInfo.InvariantCulture) / double.Parse(ratio[1], CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
