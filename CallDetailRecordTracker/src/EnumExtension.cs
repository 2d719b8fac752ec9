/*
 * Three extension methods turn the app's enums into values that other code uses: a display string
 * taken from a Description attribute, a TimeSpan for a relative time window, and a WeOnlyDo
 * protocol constant for the chosen transfer protocol. Each one is a pure mapping and keeps no
 * state.
 */
using System;
using System.Linq;
using System.ComponentModel;


namespace CallDetailRecordTracker
{
    public static class EnumExtension
    {
        public static string GetDescription(this TimeFilterOptions enumValue)
        {
            // The member is looked up by its name, so only defined TimeFilterOptions values have a
            // field to read attributes from.
            var field = typeof (TimeFilterOptions).GetField(enumValue.ToString());
            var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Falls back to the member name when there is no Description; for All this returns "-
            // All -".
            return (attributes.FirstOrDefault() as DescriptionAttribute)?.Description ?? enumValue.ToString();
        }

        public static TimeSpan GetTimeFilter(this TimeValues value)
        {
            // Starts as TimeSpan.Zero, which is the result for any value no case below matches.
            var result = new TimeSpan();
            switch (value)
            {
                case TimeValues.Last15:
                    // The four-argument form is days, hours, minutes, seconds, so this is 15
                    // minutes; the three-argument cases below are hours, minutes, seconds.
                    result = new TimeSpan(0, 0, 15, 0);
                    break;
                case TimeValues.Last30:
                    result = new TimeSpan(0, 30, 0);
                    break;
                case TimeValues.LastHour:
                    result = new TimeSpan(1, 0, 0);
                    break;
                case TimeValues.Last2Hours:
                    result = new TimeSpan(2, 0, 0);
                    break;
                case TimeValues.Last12Hours:
                    result = new TimeSpan(12, 0, 0);
                    break;
                case TimeValues.LastDay:
                    // Four-argument form again: one day, 24 hours.
                    result = new TimeSpan(1, 0, 0, 0);
                    break;
                case TimeValues.Last2Day:
                    result = new TimeSpan(2, 0, 0, 0);
                    break;
            }

            return result;
        }

        public static WeOnlyDo.Client.Protocols GetProtocolValue(this ProtocolOptions value)
        {
            // FTP is the default, so a value no case matches connects with plain FTP.
            var result = WeOnlyDo.Client.Protocols.FTP;
            switch (value)
            {
                case ProtocolOptions.FTP:
                    result = WeOnlyDo.Client.Protocols.FTP;
                    break;
                case ProtocolOptions.SFTP:
                    result = WeOnlyDo.Client.Protocols.SFTPonSSH;
                    break;


                case ProtocolOptions.FTPimplicit:
                    result = WeOnlyDo.Client.Protocols.FTPonSSLImplicit;
                    break;

                case ProtocolOptions.FTPWithData:
                    result = WeOnlyDo.Client.Protocols.FTPonSSL;
                    break;
            }
            return result;
        }
    }
}
