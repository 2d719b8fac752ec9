/*
 * Time filter mode: All, the default 0, or Between, whose text asks for times.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum TimeFilterOptions
    {
        [Description(@"- All -")]
        All,
        [Description(@"Between [enter times]")]
        Between
    }
}
