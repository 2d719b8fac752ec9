/*
 * Quality filter choices; All is 0 and the default, and Between's text prompts the user for a
 * value.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum CallQuality
    {
        [Description(@"- All -")]
        All,
        [Description(@"Critical")]
        Critical,
        [Description(@"Warning")]
        Warning,
        [Description(@"Unknown")]
        Unknown,
        [Description(@"Between [enter value]")]
        Between
    }
}
