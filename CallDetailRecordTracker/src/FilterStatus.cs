/*
 * States that a filter run can report, with None as the default 0.
 */
namespace CallDetailRecordTracker
{
    public enum FilterStatus
    {    
        None,
        Clear,
        Failed,
        Successful
    }
}
