/*
 * Relative time windows for the filter, with Description giving the list text.
 * EnumExtension.GetTimeFilter maps each one to a TimeSpan, from 15 minutes for Last15 up to two
 * days for Last2Day.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum TimeValues
    {
        [Description(@"Last 15 minutes")]
        Last15,
        [Description(@"Last 30 minutes")]
        Last30,
        [Description(@"Last hour")]
        LastHour,
        [Description(@"Last 2 hours")]
        Last2Hours,
        [Description(@"Last 12 hours")]
        Last12Hours,
        [Description(@"Last Day")]
        LastDay,
        [Description(@"Last 2 Days")]
        Last2Day
    }
}
