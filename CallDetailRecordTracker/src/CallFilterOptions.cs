/*
 * Call filter choices with list text from Description; All, being 0, is the default.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum CallFilterOptions
    {
        [Description(@"- All -")]
        All, 
        [Description(@"IP Address")]
        IPAddress,
        [Description(@"Phone #")]
        Phone
    }
}
